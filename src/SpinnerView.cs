/*
 * Component with empty Start and Update methods, so it adds no behavior.
 */
using UnityEngine;

public class SpinnerView : MonoBehaviour
{
    void Start()
    {
		
	}
	
	void Update()
    {
		
	}
}
