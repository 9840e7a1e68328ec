/*
 * Contract for a boss: name, health, dangerous colours and lifecycle hooks.
 */
using System;
using System.Collections.Generic;

interface IBoss
{
	String Name { get; set; }
	int MaxHealth { get; set; }
	int CurrentHealth { get; }
	List<M3Color> DangerousColors { get; set; }
	void Init();
	void GameStarted();
}
