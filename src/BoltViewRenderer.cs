/*
 * Shows a bolt count as text and counts it up or down to a new value over time; Setup stores the
 * created renderer in a static Instance that the other methods use.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
[Resource("Prefabs", "UI", "UI_Lightening")]
public class BoltViewRenderer : GameInterfaceRenderer<BoltViewRenderer>
{
	protected static BoltViewRenderer Instance;

	[SerializeField]
	protected Text boltText;

	public void Setup(GameObject parent = null, Camera camera = null)
	{
		Instance = Create(parent, camera);

		Instance.Open(Instance);
		Instance.Show();
	}

	public void Refresh(ulong bolts)
	{
		Instance.StopAllCoroutines();
		Instance.StartCoroutine(BoltUpdateCoroutine(bolts));
	}

	public Transform GetObjectTransform()
	{
		return Instance.gameObject.transform;
	}

	public IEnumerator BoltUpdateCoroutine(ulong bolts)
	{
		var current = Convert.ToUInt64(Instance.boltText.text);

		// Each step covers half the remaining gap, at least 1, every 0.1 s: going from 0 to 10 the
		// text shows 5, 7, 8, 9, 10.
		while (bolts != current)
		{
			if (bolts > current)
			{
				current += Math.Max(1, (bolts - current) / 2);
			}
			else
			{
				current -= Math.Max(1, (current - bolts) / 2);
			}

			Instance.boltText.text = current.ToString();

			yield return new WaitForSeconds(0.1f);
		}

		yield return null;
	}
}
