// A stand-in for the Unity engine, written for this project; not Unity's code. The UI parts that the HUD fills.
namespace UnityEngine.UI {
	public class Text : Behaviour {
		public string text;
	}

	public class Image : Behaviour {
		public float fillAmount = 1;
	}
}
