/*
 * Base result display whose ShowResult does nothing unless a subclass overrides it.
 */
using UnityEngine;

public class QteResult : MonoBehaviour {
	public virtual void ShowResult (QteData result){

	}
}
