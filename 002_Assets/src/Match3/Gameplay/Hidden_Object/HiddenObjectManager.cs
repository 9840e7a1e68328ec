/*
 * Maps a level number to a newly built Treasure holding a price and a reward bundle: gems, seconds
 * of unlimited life, counts of random ingredients and boosters, and the booster lists that go with
 * those counts. Only ten levels have their own bundle, and every other level falls into the
 * default case. Each call builds a fresh object, so changing one returned Treasure never alters
 * what later calls return.
 */
using System.Collections.Generic;

public class HiddenTreasureManager
{
    /// <summary>
    /// Fields a case does not name stay at zero and lists it does not name stay empty; for example
    /// level 24 sets no UnlimitedLifeSeconds, so it returns 0 there, and level 77 leaves the
    /// in-game booster list empty with RandomInGameBoosters at 0.
    /// </summary>
    public static Treasure GetTreasureForLevel(int level)
    {
        switch (level)
        {
            case 12:
                // The braces after AvailableRandomInGameBoosters are a collection initializer:
                // they call Add on the list the Treasure field initializer already created instead
                // of assigning a new list, so Treasure has to keep creating its lists up front or
                // these cases would throw.
                return new Treasure
                {
                    Cost = 10,                   
                    RandomInGameBoosters = 3,
                    AvailableRandomInGameBoosters =
                        {IngameBoosts.ExtraMoves, IngameBoosts.Tap},
                    Gems = 10,
                    UnlimitedLifeSeconds = 3600
                };

            case 24:
                return new Treasure
                {
                    Cost = 15,
                    RandomIngredients = 3,
                    AvailableRandomInGameBoosters =
                        {IngameBoosts.ExtraMoves, IngameBoosts.Tap, IngameBoosts.Cross},
                    RandomInGameBoosters = 3,
                    Gems = 10
                };

            case 40:
                return new Treasure
                {
                    Cost = 20,
                    RandomIngredients = 3,
                    AvailableRandomInGameBoosters = {
                        IngameBoosts.ExtraMoves, IngameBoosts.Tap, IngameBoosts.Cross, IngameBoosts.Swap},
                    RandomInGameBoosters = 2,
                    UnlimitedLifeSeconds = 3600
                };

            case 48:
                return new Treasure
                {
                    Cost = 25,
                    AvailableRandomInGameBoosters = {
                        IngameBoosts.ExtraMoves, IngameBoosts.Tap, IngameBoosts.Swap},
                    RandomInGameBoosters = 3,
                    UnlimitedLifeSeconds = 3600,
                    RandomIngredients = 3
                };

            case 60:
                return new Treasure
                {
                    Cost = 25,
                    AvailableRandomInGameBoosters = {
                        IngameBoosts.ExtraMoves, IngameBoosts.Tap, IngameBoosts.Cross, IngameBoosts.Swap},
                    RandomInGameBoosters = 3,
                    Gems = 5,
                    AvailableRandomPreGameBoosters = {
                        IngameBoosts.TwoExtraMoves, IngameBoosts.ColorBomb,IngameBoosts.CherryBomb},
                    RandomPreGameBoosters = 2
                }; 

            case 69:
                return new Treasure
                {
                    Cost = 25,
                    AvailableRandomInGameBoosters = {
                        IngameBoosts.ExtraMoves, IngameBoosts.Tap, IngameBoosts.Cross, IngameBoosts.Swap},
                    RandomInGameBoosters = 4,
                    UnlimitedLifeSeconds = 3600,
                    RandomIngredients = 2
                };

            // This is the only case with pre-game boosters but no in-game booster list, and its
            // five random ingredients are the most any case gives.
            case 77:
                return new Treasure
                {
                    Cost = 25,
                    AvailableRandomPreGameBoosters = {
                        IngameBoosts.TwoExtraMoves, IngameBoosts.ColorBomb,IngameBoosts.CherryBomb},
                    RandomPreGameBoosters = 2,
                    Gems = 5,
                    RandomIngredients = 5
                };

            // This has the highest cost of all cases and is the only one that sets every reward
            // field.
            case 91:
                return new Treasure
                {
                    Cost = 35,
                    AvailableRandomInGameBoosters = {
                        IngameBoosts.ExtraMoves, IngameBoosts.Tap, IngameBoosts.Cross, IngameBoosts.Swap},
                    RandomInGameBoosters = 4,
                    AvailableRandomPreGameBoosters = {
                        IngameBoosts.TwoExtraMoves, IngameBoosts.ColorBomb,IngameBoosts.CherryBomb},
                    RandomPreGameBoosters = 2,
                    UnlimitedLifeSeconds = 3600,
                    RandomIngredients = 2,
                    Gems = 5
                };

            case 108:
                return new Treasure
                {
                    Cost = 25,
                    AvailableRandomInGameBoosters = {
                        IngameBoosts.ExtraMoves, IngameBoosts.Tap, IngameBoosts.Cross, IngameBoosts.Swap},
                    RandomInGameBoosters = 3,
                    RandomIngredients = 3,
                    Gems = 5
                };

            case 118:
                return new Treasure
                {
                    Cost = 30,
                    AvailableRandomInGameBoosters = {
                        IngameBoosts.ExtraMoves, IngameBoosts.Tap, IngameBoosts.Cross, IngameBoosts.Swap},
                    RandomInGameBoosters = 2,
                    UnlimitedLifeSeconds = 3600,
                    AvailableRandomPreGameBoosters = {
                        IngameBoosts.TwoExtraMoves, IngameBoosts.ColorBomb,IngameBoosts.CherryBomb},
                    RandomPreGameBoosters = 2
                };

            // The values match level 12 except UnlimitedLifeSeconds, which stays at 0 here instead
            // of 3600, so any unlisted level, including 0 or a negative number, still costs 10 and
            // gives 10 gems.
            default:
                return new Treasure
                {
                    Cost = 10,
                    RandomInGameBoosters = 3,
                    AvailableRandomInGameBoosters = { IngameBoosts.ExtraMoves, IngameBoosts.Tap},
                    Gems = 10,
                };
        }
    }
}

/// <summary>
/// This is a plain data holder with public fields, and none of the counts or seconds are
/// range-checked, so whatever a case sets is passed on as is.
/// </summary>
public class Treasure
{
    public int Cost;
    public int Gems;
    public int RandomInGameBoosters;
    public int RandomPreGameBoosters;
    public int UnlimitedLifeSeconds;
    public int RandomIngredients; // From level objectives
    /// <summary>
    /// Both lists start empty at construction so the case initializers can add to them, and the
    /// pre-game list also holds IngameBoosts values, the same enum as the in-game list.
    /// </summary>
    public List<IngameBoosts> AvailableRandomInGameBoosters = new List<IngameBoosts>();
    public List<IngameBoosts> AvailableRandomPreGameBoosters = new List<IngameBoosts>();
}
