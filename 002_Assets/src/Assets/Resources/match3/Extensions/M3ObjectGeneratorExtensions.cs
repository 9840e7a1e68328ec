using System;
using UnityEngine;
using System.Linq;

public static class M3ObjectGeneratorExtensions 
{
	 
	/// <summary>
	/// Gets the next object from the Generator
	/// </summary>
	/// <param name="ignoreColor">Optional color which cant be selected (like matched colors)</param>
	/// <param name="candyBagChance">Chance in percent (0-100) to get a Candy Bag</param>
	/// <param name="ingredientChance">Chance in percent (0-100) to get a Ingredient Box</param>
	public static M3BaseObject GetNextObject(this M3ObjectGenerator generator, M3Color ignoreColor = M3Color.NONE, float candyBagChance = 0, float ingredientChance = 0) 
	{		
		// Starts equal to ignoreColor so the generator is asked at least once. The generator must
		// be able to produce some other color for the loop to end.
		M3Color clr = ignoreColor;
		while (clr == ignoreColor)
			clr = generator.GetNext();
		// Two independent rolls, bag first. With bag 20 and ingredient 10 the ingredient chance is
		// 0.8*10 = 8%. A chance of 0 never selects.
		float randomPercentage = UnityEngine.Random.Range(0f, 100f);
		if (randomPercentage < candyBagChance)
			return generator.GetCandyBag(clr);
		randomPercentage = UnityEngine.Random.Range(0f, 100f);
		if (randomPercentage < ingredientChance)
			return generator.GetIngredientBox(clr);

		return generator.GetObject(clr);
	}

	/// <summary>
	/// Returns a candy bag
	/// Can also return standard candies
	/// </summary>
	public static M3BaseObject GetCandyBag(this M3ObjectGenerator generator, M3Color clr) 
	{
        M3BaseObject obj = null;

        // If the game mode restricts colors and clr is not allowed, a plain candy is returned
        // instead of a bag.
        if (Match3Grid.Instance.currentGameMode.GetColors() != null && !Match3Grid.Instance.currentGameMode.GetColors().Contains(clr))
        {
            obj = generator.GetObject(generator.GetObjectName(clr));
            return obj;
        } 
        
		obj = generator.GetObject("CandyBag");
		obj.color = clr;

		return obj;
	}	

	public static M3BaseObject GetIngredientBox(this M3ObjectGenerator generator, M3Color clr) 
	{
		M3BaseObject obj = generator.GetObject("IngredientBox");
		obj.color = clr;
		return obj;
	}	

	/// <summary>
	/// Returns the provided candy color M3BaseObject
	/// </summary>
	public static M3BaseObject GetObject(this M3ObjectGenerator generator, M3Color clr) 
	{
		string objectName = generator.GetObjectName(clr);
		// Colors without a candy name, such as NONE, return null.
		return objectName != null ? generator.GetObject(objectName) : null;
	}

	public static string GetObjectName(this M3ObjectGenerator generator, M3Color clr)
	{
		switch (clr)
		{
			case M3Color.RED: return "red_candy";
			case M3Color.BLUE: return "blue_candy";			
			case M3Color.YELLOW: return "yellow_candy";			
			case M3Color.ORANGE: return "orange_candy";		
			case M3Color.GREEN: return "green_candy";			
			case M3Color.PURPLE: return "purple_candy";	
			default: return null;
		}
	}
}
