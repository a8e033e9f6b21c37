/*
 * Spins m_Target around its local z axis by m_Speed degrees per Update while rotating is set. CCW
 * adds the step and CW subtracts it. At a full turn the angle resets to 0, and then rotation
 * stops, keeps going, or pauses m_LoopInterval seconds until Next restarts it, depending on m_Loop
 * and the interval. StopRotate can stop at once or let the current turn finish, and ResetRotate
 * then restores the original loop setting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RotationAnim : MonoBehaviour
{
    enum Orientation
    {
       CCW,//逆时针
       CW//顺时针
    }

    [SerializeField]Orientation m_Orientation = Orientation.CW;
    [SerializeField]GameObject m_Target;
    [SerializeField]float m_Speed = 5;
    [SerializeField]bool m_Loop;
    [SerializeField]float m_LoopInterval;

    private bool rotating =false;
    private Vector3 currAngle = Vector3.zero;
    private Coroutine nextCoroutine;
    private bool loopSetting;

    void Start()
    {
           currAngle = m_Target.transform.localEulerAngles;
           // The inspector loop value is saved so StopRotate can clear m_Loop for a while and
           // ResetRotate can restore it.
           loopSetting = m_Loop;
    }


    IEnumerator Next(float delay)
    {
        yield return new WaitForSeconds(delay);
        currAngle.z = 0;
        m_Target.transform.localEulerAngles = currAngle;
        rotating = true;
    }

    void Update()
    {
        if(rotating == true)
        {
            currAngle.z += (m_Orientation == Orientation.CCW ? m_Speed : -m_Speed);

            // Example: at m_Speed 5 the angle reaches ±360 after 72 frames. With m_Loop on and an
            // interval of 0, rotation just continues from 0.
            if (currAngle.z >= 360 || currAngle.z <= -360)
            {
                currAngle.z = 0;
                if (!m_Loop)
                {
                    rotating = false;
                }
                else if(m_LoopInterval > 0)
                {
                    rotating = false;
                    nextCoroutine = StartCoroutine(Next(m_LoopInterval));
                }
            }

            m_Target.transform.localEulerAngles = currAngle;
        }
    }

    public void StartRotate()
    {
            rotating = true;
    }


    public void StopRotate(bool reset = true,bool immediately = true)
    {
        currAngle.z += (m_Orientation == Orientation.CCW ? m_Speed : -m_Speed);
        //增加转到当前角度 不越0移动立即停止
        if (!immediately && Mathf.Abs(currAngle.z) > 10f)
        {
            m_Loop = false;
            StartCoroutine(ResetRotate());
            return;
        }
      
        rotating = false;
        if(nextCoroutine != null)
        {
            StopCoroutine(nextCoroutine);
        }

        if (reset)
        {
            currAngle.z = 0;
            m_Target.transform.localEulerAngles = currAngle;
        }
    }


    private IEnumerator ResetRotate()
    {
        // Waits 6/m_Speed seconds plus the interval (1.2 s plus the interval at speed 5). It
        // restores the saved loop setting only once rotation has stopped.
        yield return new WaitForSeconds(6f / m_Speed + m_LoopInterval);

        if (!rotating)
        {
            m_Loop = loopSetting;
        }
        else
        {
            yield return new WaitWhile(() => rotating);
            m_Loop = loopSetting;
        }
    }

}
