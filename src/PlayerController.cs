/*
 * Drives the player through horizontal movement, jumping gated by ground contact, and death on
 * touching an enemy followed by a scene reload. A password panel appears while the player is
 * inside a "check" trigger. VerifyPassword asks the KeyValidator found in Start and, on a match,
 * shows a flag built from every other input character encoded in Base64. Start must run first,
 * since it hides the panels and caches references, and it needs AudioManager.Instance to already
 * exist.
 */
using TMPro;
using UnityEngine;
using System;
using System.Text;
using UnityEngine.SceneManagement;

public class PlayerController : MonoBehaviour
{
    Animator animator;
    bool isOnGround;
    Rigidbody2D rb2d;

    public GameObject inputPanel;

    public TMP_InputField inputField;    
    public GameObject correctMessageUI;  
    public GameObject incorrectMessageUI; 
    public TMP_Text correctMessageText;

    private KeyValidator pandaKey;

    // Start is called before the first frame update
    void Start()
    {
        animator = GetComponent<Animator>();
        AudioManager.Instance.CheckBG();

        rb2d = GetComponent<Rigidbody2D>();

        inputPanel.SetActive(false);
        correctMessageUI.SetActive(false);
        incorrectMessageUI.SetActive(false);

        // pandaKey stays null unless the scene contains a KeyValidator, and VerifyPassword depends
        // on it.
        pandaKey = FindObjectOfType<KeyValidator>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            Quit();
        }
        
        float hor = Input.GetAxis("Horizontal");

        if(hor != 0)
        {
            // Axis values between -1 and 1 give speeds of up to one unit per second, and positive
            // input sets flipX.
            transform.Translate(transform.right * Time.deltaTime * hor);
            GetComponent<SpriteRenderer>().flipX = hor > 0;
            animator.SetBool("run", true);
        }
        else 
        {
            animator.SetBool("run",false);
        }
            
        // isOnGround changes only in the collision callbacks, so a jump needs a current Ground
        // contact. Pressing W in the air does nothing.
        if(isOnGround && Input.GetKeyDown(KeyCode.W))
        {
            GetComponent<Rigidbody2D>().AddForce(Vector2.up * 180);
            
            AudioManager.Instance.Play(1);


        }


    }

    public void Quit()
    {
        Application.Quit();
    }


    private void OnCollisionEnter2D(Collision2D collision) {
        if(collision.gameObject.tag == "Ground")
        {
            animator.SetBool("jump", false);
            isOnGround = true;
        }
        
        if(collision.gameObject.tag == "Enemy")
        {
            animator.SetTrigger("die");
            GetComponent<Rigidbody2D>().AddForce(Vector2.up * 150);
            // Removing the capsule stops further collisions. GameOver is invoked by name after one
            // second, so renaming it breaks the reload.
            Destroy(GetComponent<CapsuleCollider2D>());
            // Passing true stops the background music before clip 0 plays.
            AudioManager.Instance.Play(0,true);
            Invoke("GameOver", 1f);
        }
    }

    private void OnCollisionExit2D(Collision2D collision) {
        if(collision.gameObject.tag == "Ground")
        {
            animator.SetBool("jump", true);
            isOnGround = false;
        }
    }



    private void OnTriggerEnter2D(Collider2D collision) {
        if(collision.gameObject.tag == "fish")
        {
            // Clearing the constraints frees every axis, rotation included.
            rb2d.constraints = RigidbodyConstraints2D.None;
            Destroy(collision.gameObject);
        }
        else if (collision.gameObject.tag == "check")
        {
            inputPanel.SetActive(true);  
        }
        
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        // This callback checks every reference for null before hiding the panel.
        if (collision != null && collision.gameObject != null && collision.gameObject.tag == "check")
        {
            if (inputPanel != null)
            {
                inputPanel.SetActive(false);  
            }
        }
    }

    public void VerifyPassword()
    {

        string userInput = inputField.text;

        if (!pandaKey.MatchesKey(userInput))
        {
            ShowIncorrectPasswordUI();
            return;
        }       

        // For example, input "abcdef" keeps "ace", which encodes to "YWNl" and yields the flag
        // "QUARETEC{YWNl}".
        string encoded = ToBase64(GetEvenCharacters(userInput));
        // The doubled braces in the interpolated string produce literal braces around encoded.
        string flag = $"QUARETEC{{{encoded}}}";

        ShowCorrectPasswordUI(flag);
    }

    /// <summary>
    /// 错误密碼
    /// </summary>
    private void ShowIncorrectPasswordUI()
    {
        incorrectMessageUI.SetActive(true);
        correctMessageUI.SetActive(false);
    }

    /// <summary>
    /// 正確密碼
    /// </summary>
    private void ShowCorrectPasswordUI(string message)
    {
        correctMessageText.text = message;
        correctMessageUI.SetActive(true);
        incorrectMessageUI.SetActive(false);
    }

    /// <summary>
    /// MD5加密函數
    /// </summary>
    /// <param name="input">加密密碼</param>
    /// <returns></returns>
    private string ComputeMD5(string input)
    {
        using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
        {
            byte[] inputBytes = Encoding.UTF8.GetBytes(input);
            byte[] hashBytes = md5.ComputeHash(inputBytes);

            // Removing the dashes leaves 32 lowercase hex characters.
            return BitConverter.ToString(hashBytes).Replace("-", "").ToLowerInvariant();
        }
    }

    private string GetEvenCharacters(string input)
    {
        StringBuilder evenChars = new StringBuilder();
        // Keeps indices 0, 2, 4 and so on; an empty input returns an empty string.
        for (int i = 0; i < input.Length; i += 2) 
        {
            evenChars.Append(input[i]);
        }
        return evenChars.ToString();
    }

    private string ToBase64(string text)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
    }



    public void GameOver()
    {
        // Reloading the active scene resets every object in it, while the AudioManager survives
        // the load.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name); 
    }



}
