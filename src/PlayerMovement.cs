/*
 * Moves the player with the input axes in local space, lets it jump once SpawnManager has set
 * canJump, and counts hits from lasers and enemy collisions. When lives drop below zero or the
 * player falls, it destroys itself and calls gameOver on the Game Manager, whose Update reads
 * lives for display.
 */
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    public float speed = 10f;
    public float jumpForce = 100f;
    public int lives = 3;
    Rigidbody rb;
    GameManager gameManager;
    public bool isOnGround = true;
    public bool canJump = false;

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        gameManager = GameObject.Find("Game Manager").GetComponent<GameManager>();
    }

    // Update is called once per frame
    void Update()
    {
        float verticalInput = Input.GetAxis("Vertical");
        float horizontalInput = Input.GetAxis("Horizontal");

        transform.Translate(Vector3.forward * verticalInput * speed * Time.deltaTime);
        transform.Translate(Vector3.right * horizontalInput * speed * Time.deltaTime);

        if (Input.GetKeyDown(KeyCode.Space) && isOnGround && canJump)
        {
            rb.AddForce(Vector3.up * jumpForce);
            isOnGround = false;
        }

        // Dying needs lives below zero, so with the default of 3 the fourth single hit ends the
        // game; falling under y = -4 ends it at once.
        if (lives < 0 || transform.position.y < -4f)
        {
            Destroy(gameObject);
            gameManager.gameOver();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("RedLaser") || other.CompareTag("GreenLaser"))
        {
            lives--;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Ground"))
        {
            isOnGround = true;
        }
        if (collision.gameObject.CompareTag("Enemy2"))
        {
            lives--;
        }
        if (collision.gameObject.CompareTag("Bull"))
        {
            lives -= 10;
            Destroy(gameObject);
        }
    }
}
