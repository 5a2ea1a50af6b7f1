/*
 * Sends a level's Status to the star row and writes a result message into the win or lose panel,
 * depending on which one is showing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace Garrovio
{
    public class ResultProgress : MonoBehaviour
    {
        [SerializeField]
        private ResultStar stars;
        [SerializeField]
        private Text[] textResult;
        [SerializeField]
        private List<Stats> stats;
        [SerializeField]
        private GameObject winContent;
        [SerializeField]
        private GameObject loseContent;

        private void Awake()
        {
            Assertion.AssertNotNull(stars);
            Assertion.AssertNotNull(textResult);
        }

        public void UpdateStars(Status status)
        {
            stars.UpdateStatus(status);
        }

        public void UpdateResult(string message)
        {
            // Index 0 is used when winContent itself is active and index 1 otherwise, so
            // textResult needs at least two entries. activeSelf ignores whether parent objects are
            // active.
            if (winContent.activeSelf)
                textResult[0].text = message;
            else
                textResult[1].text = message;
        }
    }
}
