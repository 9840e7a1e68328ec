/// <summary>
/// Two moods for Marshall: happy or sad.
/// </summary>
public enum MarshallStates { 
	Happy,
	Sad
}
