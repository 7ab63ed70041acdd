// Stand-in for Dynamic Storage Piles' VisualStack: a pile that shows how full its inventory is.
using UnityEngine;

namespace DynamicStoragePiles
{
    public class VisualStack : MonoBehaviour
    {
        public Inventory inventory;

        // The fill, 0 to 100, that the pile shows.
        public float ShownPercentage { get; private set; }

        public void SetVisualsActive(float fillPercentage)
        {
            ShownPercentage = fillPercentage;
        }
    }
}
