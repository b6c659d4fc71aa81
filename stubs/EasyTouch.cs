// Stand-in for EasyTouch: the swipe gesture the host's swipe command builds and sends as OnSwipe(Gesture).
namespace HedgehogTeam.EasyTouch {
	public class EasyTouch {
		public enum SwipeDirection { None, Left, Right }
	}

	public class Gesture {
		public EasyTouch.SwipeDirection swipe;
		public float swipeLength;
		public int touchCount = 1;
	}
}
