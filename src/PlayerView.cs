/*
 * MonoBehaviour whose Start and Update methods both do nothing.
 */
using UnityEngine;

public class PlayerView : MonoBehaviour
{
	void Start () {
		
	}
	
	void Update () {
		
	}
}
