/*
 * Value struct bundling a string, an int and a float for a trigger.
 */
namespace MateAnimator
{
    public struct AMTriggerData
    {
        public string valueString;
        public int valueInt;
        public float valueFloat;
    }
}
