/*
 * Push provider choices on Android; NONE is last, so the zero default is the first provider.
 */
namespace SwrveUnity
{
	public enum AndroidPushProvider
	{
		GOOGLE_GCM,
		AMAZON_ADM,
		NONE
	}
}
