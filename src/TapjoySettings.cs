using UnityEngine;

public static class TapjoySettings {
	public static bool IsFiveRocks {
		get {
#if D_UNITY_IOS || D_UNITY_ANDROID || D_UNITY_IOS_GT || D_UNITY_ANDROID_GT
			return true;
#else
			return false;
#endif
		}
	}

	private static string FiveRocksCurrency {
		get {
			return "JPY";
		}
	}

	public static void Purchase(string product_id, int price) {
		if(IsFiveRocks){
        }
	}

	public enum Category {
		ExchangePoint,
		HomeTapAction
	}

	public static void TrackEvent(Category category, string name, int value) {
		if( IsFiveRocks){
		}
	}

	public static void TrackEvent(Category category, string name, string parameter1,  string parameter2 = null, int  value = 0) {
		if( IsFiveRocks ){
        }
	}
}
