/*
 * Spins its object about the z axis by Speed degrees every frame.
 */
using UnityEngine;

public class Rotate:MonoBehaviour
{
    public float Speed;

    void Start()
    {
    }

    void Update()
    {
        gameObject.transform.Rotate(new Vector3(0, 0, Speed));
    }
}
