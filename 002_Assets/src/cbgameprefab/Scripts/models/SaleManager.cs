/*
 * Extension methods map each IngameBoosts value to its display and store data: sprite name,
 * localized name and descriptions, store product, numeric id and unlock level. The image, name and
 * description lookups fall back to the locked sprite or an empty string for unlisted values.
 * Product, Id and UnlockedAtLevel throw for any value they do not list, so IngameBoosts.None works
 * with UnlockedAtLevel and IsUnlocked but throws from Product and Id. The unlock levels for Swap
 * and Cross depend on the user's AB variant, and the ExtraMoves product depends on how many
 * continues the current game has used.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Assets.Account;
using CandyBandit;

public static class BoosterExtensions
{
    /// <summary>
    /// Returns the sprite name for an unlocked booster; unlisted values, including None, get the
    /// locked sprite name.
    /// </summary>
    public static string ImagePathUnlocked (this IngameBoosts boost)
    {
        switch (boost)
        {
            case (IngameBoosts.Tap): return "tap";
            case (IngameBoosts.ExtraMoves): return "5moves";
            case (IngameBoosts.Swap): return "swap";
            case (IngameBoosts.Cross): return "cross";
            case (IngameBoosts.ColorBomb): return "Rainbow";
            case (IngameBoosts.CherryBomb): return "cherrybomb";
            case (IngameBoosts.TwoExtraMoves): return "2moves";
            default: return "booster_locked";
        }
    }
    
    /// <summary>
    /// Every value, listed or not, maps to the same locked sprite name.
    /// </summary>
    public static string ImagePathLocked (this IngameBoosts boost)
    {
        switch (boost)
        {
            default:
                return "booster_locked";
        }
    }
    
    /// <summary>
    /// Looks up the localized name through LocalizationManager; unlisted values give an empty
    /// string rather than a key.
    /// </summary>
    public static string Name (this IngameBoosts boost)
    {
        switch (boost)
        {
            case (IngameBoosts.Tap): return LocalizationManager.GetString("booster_tap_name");
            case (IngameBoosts.ExtraMoves): return LocalizationManager.GetString("booster_5moves_name");
            case (IngameBoosts.Swap): return LocalizationManager.GetString("booster_swap_name");
            case (IngameBoosts.Cross): return LocalizationManager.GetString("booster_cross_name");
            case (IngameBoosts.ColorBomb): return LocalizationManager.GetString("booster_colorBomb_name");
            case (IngameBoosts.CherryBomb): return LocalizationManager.GetString("booster_cherryBomb_name");
            case (IngameBoosts.TwoExtraMoves): return LocalizationManager.GetString("booster_2moves_name");
            default: return string.Empty;
        }
    }
    
    public static string DescriptionUnlocked (this IngameBoosts boost)
    {
        switch (boost)
        {
            case (IngameBoosts.Tap): return LocalizationManager.GetString("booster_tap_description");
            case (IngameBoosts.ExtraMoves): return LocalizationManager.GetString("booster_extramoves_description");
            case (IngameBoosts.Swap): return LocalizationManager.GetString("booster_swap_description");
            case (IngameBoosts.Cross): return LocalizationManager.GetString("booster_cross_description");
            case (IngameBoosts.ColorBomb): return LocalizationManager.GetString("booster_colorBomb_description");
            case (IngameBoosts.CherryBomb): return LocalizationManager.GetString("booster_cherryBomb_description");
            case (IngameBoosts.TwoExtraMoves): return LocalizationManager.GetString("booster_2moves_description");
            default: return string.Empty;
        }
    }
    
    /// <summary>
    /// Text shown while the booster is still locked; ColorBomb, CherryBomb and TwoExtraMoves read
    /// the same key as Cross.
    /// </summary>
    public static string DescriptionLocked (this IngameBoosts boost)
    {
        switch (boost)
        {
            case (IngameBoosts.Tap): return LocalizationManager.GetString("booster_tapLocked_description");
            case (IngameBoosts.ExtraMoves): return LocalizationManager.GetString("booster_extramovesLocked_description");
            case (IngameBoosts.Swap): return LocalizationManager.GetString("booster_swapLocked_description");
            case (IngameBoosts.Cross): return LocalizationManager.GetString("booster_crossLocked_description");
            case (IngameBoosts.ColorBomb): return LocalizationManager.GetString("booster_crossLocked_description");
            case (IngameBoosts.CherryBomb): return LocalizationManager.GetString("booster_crossLocked_description");
            case (IngameBoosts.TwoExtraMoves): return LocalizationManager.GetString("booster_crossLocked_description");
            default: return string.Empty;
        }
    }
    
    /// <summary>
    /// Maps a booster to the store product to sell; unlisted values, including None, throw.
    /// </summary>
    public static CandyBanditProduct Product (this IngameBoosts boost)
    {
        switch (boost)
        {
            case IngameBoosts.Tap:
                return CandyBanditProducts.BoosterTap;
                    
            case IngameBoosts.ExtraMoves:
                // ContinueCount selects the tier: counts 1, 2 and 3 each get their own product,
                // and any other count, such as 0 or 5, gets ExtraMoveFourth.
                switch (CandyBanditGame.Instance.ContinueCount)
                {
                    case 1:
                        return CandyBanditProducts.ExtraMoveFirst;
                    case 2:
                        return CandyBanditProducts.ExtraMoveSecond;
                    case 3:
                        return CandyBanditProducts.ExtraMoveThird;
                    default:
                        return CandyBanditProducts.ExtraMoveFourth;
                }
            
            case IngameBoosts.Swap:
                return CandyBanditProducts.BoosterSwap;
                
            case IngameBoosts.Cross:
                return CandyBanditProducts.BoosterCross;

            case IngameBoosts.ColorBomb:
                return CandyBanditProducts.BoosterColorBomb;
            
            case IngameBoosts.CherryBomb:
                return CandyBanditProducts.BoosterCherryBomb;

            case IngameBoosts.TwoExtraMoves:
                return CandyBanditProducts.BoosterTwoExtraMoves;
                
            default:
                throw new System.Exception();
        }
    }
    
    /// <summary>
    /// Returns a fixed integer per booster; the numbers are not in sequence, and unlisted values
    /// throw.
    /// </summary>
    public static int Id (this IngameBoosts boost)
    {
        switch (boost)
        {
            case IngameBoosts.Tap:
                return 22;
                    
            case IngameBoosts.ExtraMoves:
                return 20;
                
            case IngameBoosts.Swap:
                return 21;
                
            case IngameBoosts.Cross:
                return 23;

            case IngameBoosts.ColorBomb:
                return 6;
            
            case IngameBoosts.CherryBomb:
                return 5;

            case IngameBoosts.TwoExtraMoves:
                return 7;
                
            default:
                throw new System.Exception();
        }
    }

    /// <summary>
    /// Level at which the booster becomes available; None returns 0, so it counts as unlocked from
    /// the start.
    /// </summary>
    public static int UnlockedAtLevel (this IngameBoosts boost)
    {
        switch (boost)
        {
            case IngameBoosts.None: return 0;
            case IngameBoosts.Tap: return 10;
            case IngameBoosts.ExtraMoves: return 1;
            case IngameBoosts.TwoExtraMoves: return 14;
            case IngameBoosts.ColorBomb: return 14;
            case IngameBoosts.CherryBomb: return 14;
            // Users in variant "b" unlock Swap at 33 and everyone else at 21; the variant is read
            // again on each call.
            case IngameBoosts.Swap: return Account.Instance.User.ABVariant() == "b" ? 33 : 21;
            case IngameBoosts.Cross: return Account.Instance.User.ABVariant() == "b" ? 19 : 15;

            default: throw new System.Exception();
        }
    }

    /// <summary>
    /// For Cross in variant "b", a current level of 19 or higher counts as unlocked and 18 does
    /// not.
    /// </summary>
    public static bool IsUnlocked (this IngameBoosts boost)
    {
        return Account.Instance.User.CurrentLevel >= boost.UnlockedAtLevel();
    }
}
