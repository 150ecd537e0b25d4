/*
 * Interface exposing a settable animator meta reference and data-holder GameObject.
 */
using UnityEngine;

namespace MateAnimator
{
    public interface AMIMeta
    {
        AnimatorMeta meta { get; set; }
        GameObject dataHolder { get; set; }
    }
}
