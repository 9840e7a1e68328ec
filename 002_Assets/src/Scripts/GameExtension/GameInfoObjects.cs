public enum GameInfoType { GameWon, GameOver };
