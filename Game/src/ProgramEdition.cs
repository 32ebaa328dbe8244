/// <summary>
/// The store edition this build is for; Startup sets it from its inspector field.
/// </summary>
public static class ProgramEdition {
	
	public enum PLATFORMS {
		ANDROID,
		ANDROID_AMAZON_LANVANIA,
		ANDROID_AMAZON_SGN
	}
	
	public static PLATFORMS platform;
}
