/*
 * Variant for multi-storey houses. While the local player is inside the trigger, it picks a floor
 * index from the player's height and then shows or hides each ceiling mesh and swaps its shader.
 * Leaving the trigger re-enables every ceiling with the plain shader and resets the index.
 */
using UnityEngine;

public class LiveHouseBest : LiveHouse
{
    public int matIndex;

    public GameObject[] ceilingArray;
    public float[] floorHeight;

    private bool isChange = false;

    private int index = -1;

    /// <summary>
    /// Left empty so the base class's ceiling set-up does not run for this type.
    /// </summary>
    private void Start()
    {
    }

    private void OnTriggerEnter(Collider other)
    {
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.tag == "Player" && other.GetComponent<PhotonView>().isMine)
        {
            // Height picks the floor. Below 1.2 the index is 0; above floorHeight[0] it is 1;
            // between the two, the previous index stands. isChange makes the shaders update only
            // when the index moves, not on every physics step.
            if (other.transform.position.y < 1.2f)
            {
                if (index != 0)
                {
                    isChange = true;
                    index = 0;
                }
            }
            else
            {
                if (floorHeight.Length > 0)
                    if (other.transform.position.y > floorHeight[0])
                        if (index != 1)
                        {
                            isChange = true;
                            index = 1;
                        }
            }

            if (isChange)
            {
                isChange = false;

                // With index 1 and three ceilings, ceiling 0 stays visible with the stencil
                // shader, ceiling 1 is visible with Mobile/Diffuse, and ceiling 2 is hidden.
                for (var i = 0; i < ceilingArray.Length; i++)
                    if (i < index)
                        SetFloor(ceilingArray[i], true, "Custom/Stencil Object");
                    else if (i > index)
                        SetFloor(ceilingArray[i], false, "Mobile/Diffuse");
                    else
                        SetFloor(ceilingArray[i], true, "Mobile/Diffuse");
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player" && other.GetComponent<PhotonView>().isMine)
        {
            SetFloor(true);
            index = -1;
        }
    }

    private void SetFloor(GameObject f, bool show, string shaderName)
    {
        f.GetComponent<MeshRenderer>().enabled = show;
        // On renderers with several materials, only the slot at matIndex gets the new shader.
        if (f.GetComponent<MeshRenderer>().materials.Length > 1)
            f.GetComponent<MeshRenderer>().materials[matIndex].shader = Shader.Find(shaderName);
        else
            f.GetComponent<MeshRenderer>().materials[0].shader = Shader.Find(shaderName);
    }

    private void SetFloor(bool show)
    {
        for (var i = 0; i < ceilingArray.Length; i++)
            SetFloor(ceilingArray[i], true, "Mobile/Diffuse");
    }
}
