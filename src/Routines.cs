using System.Collections;
using UnityEngine;

/// <summary>
/// Runs a screen's coroutines. It lives across level loads, as the screens do.
/// </summary>
public class Routines : MonoBehaviour
{
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public Coroutine Coroutine(IEnumerator routine)
	{
		return StartCoroutine(routine);
	}

	public Coroutine RunAfter(float seconds, System.Action action)
	{
		return StartCoroutine(After(seconds, action));
	}

	IEnumerator After(float seconds, System.Action action)
	{
		yield return new WaitForSeconds(seconds);
		action();
	}

	public void StopAll()
	{
		StopAllCoroutines();
	}
}
