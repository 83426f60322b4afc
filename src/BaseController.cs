/*
 * A base MonoBehaviour whose Start is protected and virtual, so subclasses can override it; here
 * it does nothing.
 */
using UnityEngine;

public class BaseController : MonoBehaviour
{
	protected virtual void Start ()
	{
	}
}
