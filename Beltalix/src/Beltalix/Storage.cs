/*
 * Creates the shared stores as static fields on the first use of Storage, each under its own name.
 * Every store except temporary passes true as the second argument.
 */
namespace Beltalix.uFuga
{
	/// <summary>
	/// The shared stores; only "temporary" is lost when the app quits.
	/// </summary>
	public static class Storage
	{
		public static PersistentStorage temporary = new PersistentStorage("temporary", false);
		public static PersistentStorage persistent = new PersistentStorage("persistent", true);
		public static PersistentStorage settings = new PersistentStorage("settings", true);
		public static PersistentStorage purchases = new PersistentStorage("purchases", true);
		public static PersistentStorage achievements = new PersistentStorage("achievements", true);
		public static PersistentStorage leaderboards = new PersistentStorage("leaderboards", true);
		public static PersistentStorage platform = new PersistentStorage("platform", true);
	}
}
