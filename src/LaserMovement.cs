using UnityEngine;

public class LaserMovement : MonoBehaviour
{
    public float speed = 1f;
    Rigidbody rb;
    private int enemyLives;

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    void Update()
    {
        // The laser travels along its local back axis and is destroyed once it passes z -15.
        transform.Translate(Vector3.back * speed * Time.deltaTime);
        if (transform.position.z < -15f)
        {
            Destroy(gameObject);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // An enemy that touches the laser is destroyed outright, whatever its lives count.
        if (other.CompareTag("Enemy"))
        {
            Destroy(other.gameObject);
        }
    }
}
