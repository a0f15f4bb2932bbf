/// <summary>
/// Declares one empty private static method; the class has no fields and no other members.
/// </summary>
internal static class TrimmerRoots0 {
		static void KeepTypeReferences ()
		{
		}
}
