// Stand-in for the Mate Animator plugin's AnimatorMeta component (shared animation data that
// AMIMeta implementers point to). The game only holds references to it.
using UnityEngine;

namespace MateAnimator
{
    public class AnimatorMeta : MonoBehaviour
    {
    }
}
