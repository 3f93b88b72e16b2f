/*
 * Creeps the object along its z axis toward a target that grows from zero by deltaTime/125 each
 * frame, with each step capped at 0.05 units.
 */
using TMPro;
using UnityEngine;

public class Move : MonoBehaviour
{
    void Start()
    {
        print(
            "Thanks for buying this, if you need any support, email support@store-helpdesk.example. Please note I cannot help with scripting related problems."
        );
    }

    float Target;

    void Update()
    {
        Target = Target + (Time.deltaTime / 125);
        transform.position = Vector3.MoveTowards(
            transform.position,
            new Vector3(transform.position.x, transform.position.y, Target),
            0.05f
        );
    }
}
