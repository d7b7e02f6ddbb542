/// <summary>
/// Runs one static call, once, through the static constructor, before this class is first used.
/// </summary>
internal class AssemblyInitializer
{
	static AssemblyInitializer()
	{
		j5wkyNJoEQPLa8Rspw.HRi1oSK7k1NQfXUmwB.sHD3mdsPkT();
	}
}
