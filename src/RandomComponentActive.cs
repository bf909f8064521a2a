/*
 * Deactivates each child of lightGroup whose index is missing from RandomHelper.List(0,
 * childCount, activeNum) and leaves the chosen children as they are; it returns without change
 * when activeNum reaches the child count.
 */
using UnityEngine;
using System.Collections.Generic;
using Elnedor.Unity.Utilities;

public class RandomComponentActive : MonoBehaviour {
	public void Show(GameObject lightGroup, int activeNum) {
		if(activeNum >= lightGroup.transform.childCount){
			return;
		}

		List<int> randams = RandomHelper.List(0, lightGroup.transform.childCount, activeNum);

		for(int i=0; i<lightGroup.transform.childCount; ++i) {
            if(randams.IndexOf(i) == -1) {
					lightGroup.transform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }
    }
