/*
 * Moves an enemy back and forth around its starting x and reverses on any non-ground collision. It
 * dies when the player enters its trigger, and the isDie flag set there halts the patrol while the
 * death animation plays.
 */
using UnityEngine;

public class EnemyPatrol : MonoBehaviour
{
    Animator animator;
    float startPosX;
    int dir = 1;

    bool isDie;
    // Start is called before the first frame update
    void Start()
    {
        animator = GetComponent<Animator>();
        startPosX = transform.position.x;

    }

    // Update is called once per frame
    void Update()
    {
        if (isDie) return;

        // The speed is 0.8 units per second, with dir giving the sign.
        transform.Translate(transform.right * Time.deltaTime * .8f * dir);
        if(dir < 0) GetComponent<SpriteRenderer>().flipX = false;
        if(dir > 0) GetComponent<SpriteRenderer>().flipX = true;
        
        // With a start x of 3, dir flips once x passes 3.5 or drops below 2.5.
        if(transform.position.x > startPosX+0.5f){
            dir *= -1;

        }
        else if(transform.position.x < startPosX - 0.5f)
        {
            dir *= -1;
        }
    }
    private void OnCollisionEnter2D(Collision2D collision) {
        if(collision.gameObject.tag != "Ground")
        {
            dir *= -1;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision) {
          
        if (collision.gameObject.tag == "Player")
        {
            animator.SetTrigger("die");
            AudioManager.Instance.Play(2);
            transform.position = new Vector3(transform.position.x, transform.position.y, 0);
            isDie = true;
            // Stripping the colliders and the body prevents further hits during the 0.7 second
            // delay before destruction.
            var boxs = GetComponents<BoxCollider2D>();
            foreach (var b in boxs)
            {
                Destroy(b);
            }
            Destroy(GetComponent<Rigidbody2D>());

            Destroy(gameObject, 0.7f);

        }
    }
}
