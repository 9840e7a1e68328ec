/*
 * Boss that, when spawning on the grid, asks BanditManager to spawn a bandit. Its explicit IBoss
 * members forward init, start, name, health and colors to the inherited SpawnBoss ones.
 */
using System.Collections.Generic;

internal class SpawnBanditBoss : SpawnBoss, IBoss {
  
  protected override void SpawnOnGrid() {
    BanditManager.Instance.SpawnBandit();
  }
  
  void IBoss.Init() { 
    this.Init(); 
  }
  
  void IBoss.GameStarted() {
    this.GameStarted();
  }
  
  string IBoss.Name {
    get {
      return Name;
    }
    set {
      Name = value;
    }
  }
  
  int IBoss.MaxHealth {
    get {
      return MaxHealth;
    }
    set {
      MaxHealth = value;
    }
  }
  
  int IBoss.CurrentHealth {
    get {
      return CurrentHealth;
    }
  }
  
  List<M3Color> IBoss.DangerousColors {
    get {
      return DangerousColors;
    }
    set {
      DangerousColors = value;
    }
  }

}
