/*
 * Pulses the alpha of the meshes under this object from Curve over a one-second loop. The alpha is
 * half of the curve value, so a curve value of 1 gives 0.5.
 */
using UnityEngine;

public class TutorialFloorFlashing : MonoBehaviour {
    public AnimationCurve Curve;

    private float _Timer = 0;

    private float _BaseAlpha = 0.5f;

    void Start()
    {
        this.ChangeChildMeshAlpha(0, this.transform);
    }

    void Update () {
        _Timer += Time.deltaTime;
        if (_Timer >= 1.0f)
        {
            _Timer -= 1.0f;
        }

        float alpha = Curve.Evaluate(_Timer);
        this.ChangeChildMeshAlpha(
            alpha * _BaseAlpha, this.transform);
    }

    /// <summary>
    /// Recursion stops at the first object with a MeshRenderer, so children of a rendered object
    /// keep their own alpha.
    /// </summary>
    void ChangeChildMeshAlpha(float a, Transform trans)
    {
        MeshRenderer renderer = trans.GetComponent<MeshRenderer>();
        if (renderer != null)
        {
            Color color = renderer.material.color;
            color.a = a;
            renderer.material.color = color;
            return;
        }

        for (int i = 0; i < trans.childCount; ++i)
        {
            Transform child = trans.GetChild(i);
            this.ChangeChildMeshAlpha(a, child);
        }
    }
}
