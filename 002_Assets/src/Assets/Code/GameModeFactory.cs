/*
 * Turns a game-mode identifier string into a new game mode. Each recognized name creates a fresh
 * GameObject in the scene with the matching component and returns it through the IM3GameMode
 * interface.
 */
using UnityEngine;

class GameModeFactory : IM3GameModeFactory
{
    public GameModeFactory ()
    {
    }

    public IM3GameMode Get (string gameModeIndentifier)
    {
        // Matching is exact and case-sensitive. A null identifier matches no case and falls
        // through to the exception below.
        switch (gameModeIndentifier) {
        case "CollectCandyMode":
            return new GameObject ("CollectCandyGameMode").AddComponent<CollectCandyGameMode> ();
        case "RemoveChocolateMode":
            return new GameObject ("ChocolateGameMode").AddComponent<ChocolateGameMode> ();
        case "BossMode":
            return new GameObject ("BossGameMode").AddComponent<BossGameMode> ();
        case "RemoveLocksMode":
            return new GameObject ("RemoveLocksGameMode").AddComponent<RemoveLocksGameMode> ();
        case "BuildBridgeMode":
            return new GameObject ("BuildBridgeGameMode").AddComponent<BuildBridgeGameMode>();
        case "RemoveMinion":
            return new GameObject ("RemoveMinionGameMode").AddComponent<RemoveMinionGameMode>();
        case "DigDug":
            return new GameObject ("DigDugGameMode").AddComponent<DigDugGameMode> ();
        case "RemoveToffee":
            return new GameObject ("RemoveToffeeGameMode").AddComponent<RemoveToffeeGameMode> ();
        }
        // Reached only for identifiers not listed above, so each new mode needs its own case.
        throw new System.Exception ("Unrecongnized game mode");
    }
}
