/// <summary>
/// Its static constructor makes one external call when the class is initialized.
/// </summary>
internal class AppStartup
{
	static AppStartup()
	{
		j5wkyNJoEQPLa8Rspw.HRi1oSK7k1NQfXUmwB.sHD3mdsPkT();
	}
}
