/*
 * Kill destroys the block's GameObject at once, whatever showEffect says.
 */
using UnityEngine;

namespace SnakeBalls
{
    public class Block : MonoBehaviour
    {
        public void Kill(bool showEffect) => Destroy(gameObject);
    }
}
