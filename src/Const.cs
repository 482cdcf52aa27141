/// <summary>Build constants.</summary>
public static class Const
{
	public static class Version
	{
		/// <summary>The app version shown on the title screen and sent to analytics.</summary>
		public const string VersionText = "1.0.0";
	}
}
