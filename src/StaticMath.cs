/*
 * Stateless math and formatting helpers: the side a direction lies on, TimeSpan and seconds values
 * rendered as text, blends of two direction vectors, and parabola-based sine approximations.
 * WrapPosNegPI brings an angle near [-π, π) through the floored Mod, and FastSineAndWrapPosNegPI
 * passes that result into FastSine.
 */
using UnityEngine;

public class StaticMath : MonoBehaviour {

    /// <summary>
    /// Returns the sign of the cross product along up. Example: fwd (0,0,1), targetDir (1,0,0) and
    /// up (0,1,0) give cross (0,1,0) and result 1; targetDir (-1,0,0) gives -1.
    /// </summary>
    public static float AngleDir(Vector3 fwd, Vector3 targetDir, Vector3 up)
    {
        Vector3 perp = Vector3.Cross(fwd, targetDir);
        float dir = Vector3.Dot(perp, up);
        
        //result -1 (clockwise) 1 (counterclockwise) or 0 (parallell)
        return dir > 0.0f ? 1.0f : dir < 0.0f ? -1.0f : 0.0f;
    }

    /// <summary>
    /// Zero hours and zero minutes are left out: 0 h 2 min 7 s gives "02:07", and 9 s alone gives
    /// "09".
    /// </summary>
    public static string FormatTimeInHoursMinutesSecondsShort(System.TimeSpan remainingTime)
    {
        string formattedHours = remainingTime.Hours > 0 ?  remainingTime.Hours.ToString("00") + ":" : "";
        string formattedMinutes = remainingTime.Minutes > 0 ?  remainingTime.Minutes.ToString("00") + ":" : "";
        return formattedHours + formattedMinutes + remainingTime.Seconds.ToString("00");
    }
	
    public static string FormatTimeInHoursMinutesSeconds( System.TimeSpan remainingTime){
		
        return remainingTime.Hours + "h " + remainingTime.Minutes + "min " + remainingTime.Seconds + "s" ;
    }
    /// <summary>
    /// Zero hours and zero minutes read as "1 min"; otherwise neither part is zero-padded.
    /// </summary>
    public static string FormatTimeLeftInHoursAndMinutes(System.TimeSpan remainingTime)
    {
        if (remainingTime.Hours == 0 && remainingTime.Minutes == 0)
        {
            return "1 min";
        }
        return remainingTime.Hours + ":" + remainingTime.Minutes ;
    }
    public static string FormatTimeLeftInMinutessAndSeconds(System.TimeSpan remainingTime)
    {
        if (remainingTime.Minutes == 0 && remainingTime.Seconds == 0)
        {
            return "1 min";
        }
        return remainingTime.Minutes + ":" + remainingTime.Seconds;
    }

    /// <summary>
    /// A positive dot adds the two forwards; otherwise target's forward is subtracted, which flips
    /// it first. Example: (0,0,1) and (0,0,-1) give (0,0,2). The result is not normalized.
    /// </summary>
    public static Vector3 VectorDir(Transform source, Transform target, bool debug)
    {
        Vector3 resultantVector;

        float dotResult = Vector3.Dot(source.forward, target.forward);

        if(dotResult > 0)
        {
            resultantVector = source.forward + target.forward;
        }
        else
        {
            resultantVector = source.forward - target.forward; 
        }
        
        if(debug)
        {
            Debug.DrawRay(source.position, resultantVector * 100, Color.green);
            Debug.Break();
        }

        return resultantVector;
    }

    /// <summary>
    /// Applies the same blend to plain vectors, with y negated at the end.
    /// </summary>
    public static Vector3 VectorDir(Vector3 source, Vector3 target, bool debug) 
    {
        Vector3 resultantVector;
        
        float dotresult = Vector3.Dot(source, target);

        if (dotresult > 0)
        {
            resultantVector = source + target;
        }
        else
        {
            resultantVector = source - target;
        }

        if (debug)
        {
            Debug.DrawRay(source, resultantVector * 100, Color.green);
            Debug.Break();
        }
        
        resultantVector.y *= -1f; // change local down to local up

        return resultantVector;
    }
    public static Vector3 VectorDirectionNormalized(Vector3 source, Vector3 target, bool debug) 
    {
        Vector3 resultantVector = (target - source).normalized;

        if (debug)
        {
            Debug.DrawRay(source, resultantVector * 50, Color.green);
            Debug.Break();
        }

        return resultantVector;

    }

    /// <summary>
    /// Example: 3725.4 s gives hour 1, min 2 and sec 5, so "01:02:05"; 65 s gives "01:05", since
    /// hours appear only when above zero.
    /// </summary>
    public static string formatTime (float elapsed)
	{
		int hour 	= Mathf.FloorToInt(elapsed / 3600);
		int min 	= Mathf.FloorToInt(elapsed / 60 % 60);
		int sec 	= Mathf.FloorToInt(elapsed % 60);
		
		string _time = (hour > 0 && hour <= 9)?"0":"";
		_time += (hour > 0)? hour + ":" : "";
		_time += (min <= 9)? "0":"";
		_time += min + ":";
		_time += (sec <= 9)? "0":"";
		_time += sec;
		
		return _time; 
	}

    #region directionMethods
    /// <summary>
    /// B and C form the parabola 4/π·x − 4/π²·x|x|, and P weights the correction y(|y|−1).
    /// </summary>
    const float pi = 3.14f;
    const float B = 4 / pi;
    const float C = -4 / (pi * pi);
    const float P = 0.225f;

    /**
 * Returns sine approx whithin 0.2% err for pre-wrapped range [-pi..pi]
 * @param x angle value in [-pi..pi]
 */
    public static float Sine(float x)
    {
        // Example: x = 1.57 gives 2 − 1 = 1, and the correction adds nothing.
        float y = B * x + C * x * Mathf.Abs(x);
        y = P * (y * Mathf.Abs(y) - y) + y;
        return y;
    }

    /*** Interesting fast math functions for sine and cosine ***/

    public static float FastSine(float x)
    {
        //Check for out of range
        if (x < -Mathf.PI)
        {
            x += 2 * (Mathf.PI);
        }
        else if (x > Mathf.PI)
        {
            x -= 2 * (Mathf.PI);
        }

        float returnValue;
        float piSquared = Mathf.PI; //To pi * pi
        
        piSquared *= Mathf.PI;
        
        // The sign of x picks the arch so the curve stays odd; x = π/2 gives 2 − 1 = 1.
        if (x < 0)
        { // Pseudo: if legal range
            returnValue = (4 / Mathf.PI) * x + ((4 / piSquared) * x * x);
        }
        else
        { // pseudo: else if lefgal range
            returnValue = (4 / Mathf.PI) * x - ((4 / piSquared) * x * x);
        }
        return returnValue;
    }


    public static float FastSineAndWrapPosNegPI(float x)
    {
        return FastSine(WrapPosNegPI(x));
    }

    public static float WrapPosNegPI(float fAng)
    {
        // Shifts by π, reduces into [0, 2π) and shifts back: 4 becomes Mod(7.14, 6.28) = 0.86,
        // then -2.28.
        return Mod(fAng + pi, 2 * pi) - pi;
    }

    /// <summary>
    /// A floored modulo whose result takes the sign of y: Mod(-1, 3) = -1 − 3·floor(-0.33) = 2,
    /// whereas -1 % 3 is -1.
    /// </summary>
    public static float Mod(float x, float y)
    {
        // A zero divisor returns x unchanged.
        if (y == 0.0f)
            return x;

        float m = x - y * Mathf.Floor(x / y);

        // handle boundary cases resulted from floating-point cut off:
        if (y > 0) // modulo range: [0..y)
        {
            // Rounding can land exactly on y, which is outside [0, y), so the result folds to 0.
            if (m >= y) // Mod(-1e-16             , 360.    ): m= 360.
                return 0;

            // A tiny negative remainder from rounding is moved up by y.
            if (m < 0)
            {
                if (y + m == y)
                    return 0; //just in case...
                else
                    return y + m; // Mod(106.81415022205296 , _TWO_PI ): m= -1.421e-14 
            }
        }
        else // modulo range: (y..0]
        {
            if (m <= y) // Mod(1e-16              , -360.   ): m= -360.
                return 0;

            if (m > 0)
            {
                if (y + m == y)
                    return 0; //just in case...
                else
                    return y + m; // Mod(-106.81415022205296, -_TWO_PI): m= 1.421e-14
            }
        }

        return m;
    }
    #endregion
}
