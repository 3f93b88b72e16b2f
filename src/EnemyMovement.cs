/*
 * Steers a physics-driven enemy toward the object named Player by adding force along the
 * normalized direction each frame, and removes it once it falls or has been hit by red lasers.
 */
using UnityEngine;

public class EnemyMovement : MonoBehaviour
{
    public float speed = 10f;
    public int lives = 2;
    Rigidbody rb;
    GameObject player;
    private GameManager gameManager;
    private float positionX;
    private float positionY;

    // Start is called before the first frame update
    void Start()
    {
        positionX = Input.GetAxis("Horizontal");
        positionY = Input.GetAxis("Vertical");
        rb = GetComponent<Rigidbody>();
        player = GameObject.Find("Player");
    }

    // Update is called once per frame
    void Update()
    {
        if (player != null)
        {
            Vector3 lookDir = (player.transform.position - gameObject.transform.position).normalized;
            rb.AddForce(lookDir * speed);
        }
        // Lives start at 2, so the second RedLaser trigger reaches 0; the height check removes
        // enemies that drop below y = -1.
        if (transform.position.y < -1f || lives == 0)
        {
            Destroy(gameObject);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("RedLaser"))
        {
            lives--;
        }
    }
}
