/*
 * Fades a blood object's material alpha after a random delay drawn from FadeTime, then destroys
 * its parent. It destroys itself at once if a ray cast 1 unit downward hits anything on
 * IgnoreLayer.
 */
using UnityEngine;
public class BloodFade : MonoBehaviour
{
    Material mat;
    Color color;
    float globaltime = 0;
    public float a;
    public Vector2 FadeTime;
    float fadetime;
    [Range(0, 1)]
    public float FadeSmooth;
    public LayerMask IgnoreLayer;
    public float scale = 0.001f;
    void Start()
    {
        mat = new Material(GetComponent<Renderer>().material);
        mat = GetComponent<Renderer>().material;
        GetComponent<Renderer>().material = mat;
        color = mat.color;
        a = 1;
        fadetime = Random.Range(FadeTime.x, FadeTime.y);

    }

    void Update()
    {
        globaltime += Time.deltaTime;

        if (globaltime > fadetime)
        {
            color.a = a;
            // Each frame keeps 1 - FadeSmooth of the alpha. With 0.1 it drops from 1 to 0.047
            // after 29 frames; with 0 it never fades. The alpha applied lags one frame behind.
            a = Mathf.Lerp(a, 0, FadeSmooth);
            mat.color = color;
            if (a <= 0.05f)
            {
                Destroy(transform.parent.gameObject, 0.1f);
            }
        }

        RaycastHit Hit;

        if (Physics.Raycast(transform.position, -transform.up, out Hit, 1f, IgnoreLayer))
        {
            Destroy(this.gameObject);
        }

    }
}
