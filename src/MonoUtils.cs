/*
 * Holds prefab and transform references for the scene and exposes the last-awakened instance;
 * DailyChallengeController builds lines from lineWord.
 */
using UnityEngine;
using UnityEngine.UI;

public class MonoUtils : MonoBehaviour
{

	public GameObject letterFly;

	public GameObject letter;

	public GameObject levelLeter;

	public Cell cell;

	public LineWord lineWord;

	public Transform textFlyTransform;

	public GameObject rubyFly;

	public GameObject levelButton;

	public static MonoUtils instance;

	// Use this for initialization
	void Awake()
	{
		instance = this;
	}
}
