/*
 * Sits on each obstacle. Within 10 units ahead of the camera, it ends the game through the shared
 * Character if the camera position lies inside its collider; an ending obstacle also swaps the
 * background music for its own clip. Once behind the camera, the component removes itself and adds
 * one point.
 */
using UnityEngine;

public class TreeDeath : MonoBehaviour
{
    /// <summary>
    /// Static, shared by every instance and fetched once from the main camera.
    /// </summary>
    private static Character s_charScript = null;

    private float m_calculateDistance = 10.0f;

    public AudioClip m_endingClip;
    public bool m_isEnding = false;

    void Awake()
    {
        if (s_charScript == null)
        {
            s_charScript = Camera.main.GetComponent<Character>();
        }
    }

	// Use this for initialization
	void Start ()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (s_charScript.GameOver())
        {
            return;
        }


        float zVal = transform.position.z - Camera.main.transform.position.z;

        if (zVal > m_calculateDistance)
        {
            return;
        }
        else if (zVal < 0.0f)
        {
            // Only this component is destroyed, not the obstacle, and the removal takes effect
            // after this frame. So the point is added now and the collider test below still runs
            // once more.
            Destroy(this);

            s_charScript.m_currentScore++;
        }
        
        // The camera position stands for the player's position.
        if (collider.bounds.Contains(Camera.main.transform.position))
        {
            s_charScript.ActivateGameOver();

            if (m_isEnding)
            {
                AudioSource bgAudioSrc = GameObject.Find("BackgroundSound").audio;

                bgAudioSrc.Stop();
                bgAudioSrc.PlayOneShot(m_endingClip);
            }
        }
    }
}
