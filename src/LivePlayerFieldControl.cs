/*
 * Switches the material of every listed renderer to the Custom/Stencil Object shader when
 * SetMatShader is called.
 */
using UnityEngine;

public class LivePlayerFieldControl : MonoBehaviour {

    public Renderer[] renders;
	// Use this for initialization
	void Start () {
	
	}
	
    public void SetMatShader()
    {
        for(int i = 0; i < renders.Length; i++)
        {
            renders[i].material.shader = Shader.Find("Custom/Stencil Object");
        }
    }
}
