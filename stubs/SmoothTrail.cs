// Stand-in for PigeonCoop's trails: a SmoothTrail draws nothing and holds whether it emits.
using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails {
	public class SmoothTrail : MonoBehaviour {
		public bool Emit = true;
	}
}
namespace PigeonCoopToolkit.Utillities { class Namespace { } }
