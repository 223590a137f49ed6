/*
 * Animates a conveyor by scrolling this object's main texture vertically, moving the offset by
 * Speed each second.
 */
using UnityEngine;

public class TexAnimConveyor : MonoBehaviour
{
    public float Speed = 1;

    private float _Time;
    private MeshRenderer _Mesh;

    void Start ()
    {
        _Mesh = GetComponent<MeshRenderer>();
    }
    
    void Update ()
    {
        _Time += (Time.deltaTime * Speed);
        Vector2 offset = new Vector2(0, _Time);
        _Mesh.material.SetTextureOffset ("_MainTex", offset);
    }
}
