/*
 * A video manager that the utility's reflection scan fetches through InstantiateSingleton, and
 * that maps 2D positions onto an 8-unit sphere rather than a plane.
 */
using UnityEngine;

namespace ElreTix
{
    [Prefab("SphericalVideoEntityManager")]
    public class SphericalVideoEntityManager : VideoEntityManager
    {
        public static SphericalVideoEntityManager InstantiateSingleton()
        {
            return Singleton<SphericalVideoEntityManager>.Instance;
        }

        public override Vector3 ConvertPosition(Vector2 position)
        {
            return SphericalConversion(position);
        }
    }
}
