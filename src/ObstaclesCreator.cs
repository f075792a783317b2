/*
 * Once Character enables movement, scrolls the obstacle parent and the ground parent toward the
 * camera at m_moveSpeed, which Character.Accelerate raises. When the parent has fewer than
 * m_initialObsCount + 1 children, a coroutine adds one obstacle further along z. The oldest child
 * is destroyed once it is 1.5 offsets behind the camera. After enough obstacles for m_maxScore,
 * the coroutine places the ending prefab instead and leaves m_obstacleCreating set, so spawning
 * stops.
 */
using UnityEngine;
using System.Collections;

public class ObstaclesCreator : MonoBehaviour
{
    public GameObject[] m_obstacles;
    public GameObject m_endingPrefab;
    public Transform m_parent;
    public Transform m_groundsParent;

    public int m_initialObsCount = 5;

    public float m_moveSpeed = 20.0f;
    public float m_zOffset;

    /// <summary>
    /// Guards against starting a second CreateObstacle before the running one finishes.
    /// </summary>
    private bool m_obstacleCreating;

    private int m_currObsCount;

    private Character m_currCharacter;

    public bool m_enableMovement = false;

	// Use this for initialization
	void Start()
    {
        for (int i = 0; i < m_initialObsCount; ++i)
        {
            int rndIdx = Random.Range(0, m_obstacles.Length);

            GameObject obs = Instantiate(m_obstacles[rndIdx], Vector3.zero, Quaternion.identity) as GameObject;

            obs.transform.parent = m_parent;
            // Initial obstacles start two offsets out: with m_zOffset 10 and count 5, local z runs
            // from 20 to 60.
            obs.transform.localPosition = new Vector3(0.0f, m_obstacles[rndIdx].transform.localPosition.y, (i + 2) * m_zOffset);
        }

        m_obstacleCreating = false;
        
        // Index of the next spawn slot; CreateObstacle compares it against m_maxScore + 2 and
        // multiplies it by m_zOffset.
        m_currObsCount = m_parent.childCount - 1;

        m_currCharacter = Camera.main.GetComponent<Character>();
	}

    // Update is called once per frame
    void Update()
    {
        if (m_currCharacter.GameOver())
        {
            return;
        }

        if (!m_enableMovement)
        {
            return;
        }

        Vector3 tempPos = m_parent.position;
        tempPos.z -= m_moveSpeed  * Time.deltaTime;
        m_parent.position = tempPos;

        tempPos = m_groundsParent.position;
        tempPos.z -= m_moveSpeed * Time.deltaTime;
        m_groundsParent.position = tempPos;

        if (!m_obstacleCreating && m_parent.childCount < m_initialObsCount + 1)
        {
            m_obstacleCreating = true;

            StartCoroutine("CreateObstacle");
        }

        if (m_parent.childCount > 0)
        {
            // Only child 0 is checked, so removal relies on children staying in spawn order, and
            // at most one is removed per frame.
            if (m_parent.GetChild(0).position.z < Camera.main.transform.position.z - (m_zOffset * 1.5f))
            {
                Destroy(m_parent.GetChild(0).gameObject);
            }
        }
    }

    IEnumerator CreateObstacle()
    {
        yield return null;
        
        // Example: m_maxScore 100 means the ending goes in once the count reaches 102, at (count +
        // 3) offsets, and the return happens before m_obstacleCreating is cleared.
        if (m_currObsCount >= (m_currCharacter.m_maxScore + 2))
        {
            GameObject endObs = Instantiate(m_endingPrefab, Vector3.zero, Quaternion.identity) as GameObject;

            endObs.transform.parent = m_parent;
            endObs.transform.localPosition = new Vector3(0.0f, m_endingPrefab.transform.localPosition.y, (m_currObsCount + 3) * m_zOffset);
            endObs.transform.localRotation = m_endingPrefab.transform.localRotation;

            yield break;
        }

        int rndIdx = Random.Range(0, m_obstacles.Length);

        GameObject obsDone = Instantiate(m_obstacles[rndIdx], Vector3.zero, Quaternion.identity) as GameObject;
        obsDone.transform.parent = m_parent;
        // Positions are local to the moving parent, so slot z grows with the count while the
        // parent's own z falls as it scrolls.
        obsDone.transform.localPosition = new Vector3(0.0f, m_obstacles[rndIdx].transform.localPosition.y, m_currObsCount * m_zOffset);
        m_obstacleCreating = false;
        m_currObsCount++;
    }
}
