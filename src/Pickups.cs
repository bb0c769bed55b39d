using UnityEngine;

public class Pickups : MonoBehaviour
{
    [Header("Money Pickup")]
    public bool ActivateMoneyPickup;
    public Vector2 RandomMoneyValue;
    public AudioClip MoneyPickupClip;
    public Transform GlowPlane;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(ActivateMoneyPickup)
        {
            // Keeps the glow plane's world rotation at identity every frame.
            GlowPlane.transform.rotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// Only objects tagged Player collect the money, and the pickup is destroyed right after it is
    /// collected.
    /// </summary>
    void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag("Player"))
        {
            if (ActivateMoneyPickup)
            {
                AudioSource.PlayClipAtPoint(MoneyPickupClip, col.GetComponent<PlayerController>().MainCamera.position, 0.75f);
                // The amount is a random float between x and y of RandomMoneyValue.
                col.GetComponent<PlayerController>().hudManager.MoneyPickup(UnityEngine.Random.Range(RandomMoneyValue.x, RandomMoneyValue.y));
                Destroy(this.gameObject);
            }
        }
    }
}
