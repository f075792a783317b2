using UnityEngine;

public class TextureAnimator : MonoBehaviour
{
    public Vector2 m_offset;
    public float m_speed;

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Scrolls by m_offset * m_speed UV units per second, whatever the frame rate.
        renderer.material.mainTextureOffset += m_offset * m_speed * Time.deltaTime;
	}
}
