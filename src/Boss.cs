using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// The boss chases the player and loses a life only to the laser of the opposite colour to its
/// current one.
/// </summary>
public class Boss : MonoBehaviour
{
    public int lives = 2;
    public NavMeshAgent enemy;
    public Transform player;
    public GameObject indicator;
    private GameManager gameManager;
    public bool isGreen = false;
    public Material redHead;
    public Material greenHead;

    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.Find("Player").transform;
        indicator = GameObject.Find("Indicator");
        gameManager = GameObject.Find("Game Manager").GetComponent<GameManager>();
    }

    // Update is called once per frame
    void Update()
    {
        if (player != null)
        {
            enemy.SetDestination(player.position);
        }
        // This is checked every frame, so the victory screen opens on the frame lives reach zero.
        if (lives == 0)
        {
            Destroy(gameObject);
            gameManager.victoryGame();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // An opposite-colour hit costs a life and flips the colour, while a same-colour hit adds a
        // life instead.
        if (other.CompareTag("GreenLaser") && !isGreen)
        {
            lives--;
            isGreen = true;
            indicator.GetComponent<Renderer>().material = greenHead;
        }
        else if (other.CompareTag("RedLaser") && isGreen)
        {
            lives--;
            isGreen = false;
            indicator.GetComponent<Renderer>().material = redHead;
        }
        else if (other.CompareTag("RedLaser") && !isGreen)
        {
            lives += 1;
        }
        else if (other.CompareTag("GreenLaser") && isGreen)
        {
            lives += 1;
        }
    }
}
