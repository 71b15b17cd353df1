/*
 * Binds still-image entities to a shared material. When the manager is enabled for its own image
 * entity, it writes that entity's image into the configured material property. The spherical
 * variant is reached through a singleton and maps 2D positions onto a sphere.
 */
using UnityEngine;

namespace ElreTix
{
    public abstract class ImageEntityManager : MediaEntityManager<ImageEntity>
    {
        public override void EnableManager(MediaEntity entity)
        {
            base.EnableManager(entity);
            // The base ignores an entity of another type, or a call before Initialise.
            if (CastEntity != entity) return;

            // Runs only after the base has accepted this entity, so CastEntity is the entity just
            // enabled.
            AssignMaterialTexture(Material, MaterialProperty, CastEntity.Image);
        }

        public override bool IsSupported()
        {
            return true;
        }
    }

    [Prefab("SphericalImageEntityManager")]
    public class SphericalImageEntityManager : ImageEntityManager
    {
        public static SphericalImageEntityManager InstantiateSingleton()
        {
            // Each call returns the same Singleton instance instead of creating a new manager.
            return Singleton<SphericalImageEntityManager>.Instance;
        }

        /// <summary>
        /// Uses the base spherical mapping for every position.
        /// </summary>
        public override Vector3 ConvertPosition(Vector2 position)
        {
            return SphericalConversion(position);
        }
    }
}
