// Stand-in for the Feel feedbacks library (MoreMountains.Feedbacks): PlayFeedbacks plays its juice; here it
// logs and counts plays.
using UnityEngine;

namespace MoreMountains.Feedbacks
{
    public class MMF_Player : MonoBehaviour
    {
        public int playCount;

        public void PlayFeedbacks()
        {
            playCount++;
            Debug.Log(name + " feedbacks played.");
        }
    }
}
