namespace DiffMatchPatch
{
	/// <summary>
	/// The data structure representing a diff is a List of Diff objects:
	/// {Diff(Operation.DELETE, "Hello"), Diff(Operation.INSERT, "Goodbye"),
	///  Diff(Operation.EQUAL, " world.")}
	/// which means: delete "Hello", add "Goodbye" and keep " world."
	/// </summary>
	public enum Operation
	{
		/// <summary>
		/// Values are implicitly 0, 1, 2 in this order; anything that stores them as numbers
		/// depends on that order.
		/// </summary>
		DELETE, INSERT, EQUAL
	}
}
