namespace Gifting
{
	// Two values compared as one (a key to group gifts by request type and gift type).
	public class Pair<T1, T2>
	{
		public readonly T1 First;
		public readonly T2 Second;

		public Pair(T1 first, T2 second)
		{
			First = first;
			Second = second;
		}

		public override bool Equals(object obj)
		{
			var other = obj as Pair<T1, T2>;
			return other != null && Equals(First, other.First) && Equals(Second, other.Second);
		}

		public override int GetHashCode()
		{
			return (First == null ? 0 : First.GetHashCode()) * 31 + (Second == null ? 0 : Second.GetHashCode());
		}
	}
}
