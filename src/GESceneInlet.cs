/*
 * Adds the component named _mainClassName to this GameObject: by type name when IsDll is false,
 * otherwise as a type taken from GEInlet's loaded assembly.
 */
using UnityEngine;

public class GESceneInlet : MonoBehaviour
{
	public string _mainClassName;
	
	
	private void Start()
	{
		if(!GEInlet.IsDll)
		{
			gameObject.AddComponent(_mainClassName);
		}
		else
		{
       		System.Type script  =GEInlet.GetClass(_mainClassName);
      		
			Component com = gameObject.AddComponent(script);
			if(com == null)
			{
				Debug.LogError("class component error null " + _mainClassName + " script = " + script);
			}			
		}
  
	}
}
