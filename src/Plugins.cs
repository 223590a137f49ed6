using UnityEngine;

/// <summary>
/// Static bridge to the Java class jp.app.dralefen.Plugin; each call looks the class up by name, so
/// renaming or repackaging that Java class breaks every method here.
/// </summary>
public class Plugins
{
	public static void SaveImage(string path){
		// The using block disposes the Java class reference after each call, so no JNI reference
		// outlives the call.
		using (AndroidJavaClass jc = new AndroidJavaClass("jp.app.dralefen.Plugin")) {
			jc.CallStatic("SavePicture", path);
		}
	}
	public static void ShareLine(string comment,string path){
		using (AndroidJavaClass jc = new AndroidJavaClass("jp.app.dralefen.Plugin")) {
			// Argument order must match the Java method's signature: comment first, then path.
			jc.CallStatic("ShareLine",comment,path);
		}
	}
	public static void ShareInstagram(string comment,string path){
		using (AndroidJavaClass jc = new AndroidJavaClass("jp.app.dralefen.Plugin")) {
			jc.CallStatic("ShareInstagram",comment,path);
		}
	}
	public static void OpenWall(string appKey){
		using(AndroidJavaClass jc =  new AndroidJavaClass("jp.app.dralefen.Plugin")){
			jc.CallStatic("OpenWall",appKey);
		}
	}
	public static void SetupCAReward(){
		using(AndroidJavaClass jc =  new AndroidJavaClass("jp.app.dralefen.Plugin")){
			jc.CallStatic("SetupCAReward");
		}
	}
	public static void ShowReviewPage(){
		using(AndroidJavaClass jc =  new AndroidJavaClass("jp.app.dralefen.Plugin")){
			jc.CallStatic("ShowReviewPage");
		}
	}
	public static void SetupPartyTrack (int id, string key)
	{
		using(AndroidJavaClass jc =  new AndroidJavaClass("jp.app.dralefen.Plugin")){
			// The int is passed through JNI as a Java int, so the Java side must declare int
			// rather than long.
			jc.CallStatic("SetupPartyTrack",id,key);
		}
	}
}
