/*
 * Recycles ground segments so the ground seems endless. Each frame, the first segment found more
 * than 50 units behind the camera is moved 96 units beyond the farthest one.
 */
using UnityEngine;

public class Ground : MonoBehaviour
{
    public Transform[] m_groundObjs;

	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
        // The farthest z is taken from elements 0 to 2 only.
        float maxZVal = Mathf.Max(m_groundObjs[0].localPosition.z,
                                  Mathf.Max(m_groundObjs[1].localPosition.z, m_groundObjs[2].localPosition.z));

        for (int i = 0; i < m_groundObjs.Length; ++i)
        {
            if (m_groundObjs[i].position.z <= Camera.main.transform.position.z - 50.0f)
            {
                Vector3 tmpPos = m_groundObjs[i].localPosition;
                tmpPos.z = maxZVal + (6.0f * 16.0f);

                m_groundObjs[i].localPosition = tmpPos;

                // At most one segment is moved per frame.
                break;
            }
        }
    }
}
