/*
 * Base for components that show one kind of media entity on a renderer's material, plus a helper
 * that maps 2D positions onto a sphere. Initialise must run first: it parents the component,
 * resolves the material, sets Initialised and then disables the manager. The generic subclass's
 * enable and disable calls do nothing until that flag is set. Enabling shows the renderer and sets
 * the stereo flag for an entity of exactly type T; disabling hides the renderer and restores the
 * default image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ElreTix
{
    public abstract class MediaEntityManager : MonoBehaviour
    {
        #region Properties

        protected Texture2D DefaultImage
        {
            // Unity's object bool test is false for an unassigned or destroyed texture, so with no
            // DefaultMedia every read builds a new 2x2 texture, passed through FillColor with
            // black.
            get { return DefaultMedia ? DefaultMedia : new Texture2D(2, 2).FillColor(Color.black); }
            set { DefaultMedia = value; }
        }

        [SerializeField] protected Renderer Renderer;
        [SerializeField] protected Material Material;
        [SerializeField] protected string MaterialProperty;
        [SerializeField] protected Texture2D DefaultMedia;

        protected bool Initialised = false;
        #endregion
        #region Methods

        /// <summary>
        /// Initialises the Manager by setting the parent and referencing requirements
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        public virtual bool Initialise(Transform parent)
        {
            //Set Parent
            transform.SetParent(parent, false);

            //Check for Renderer
            if (!Renderer)
            {
                Debug.Log("No renderer assigned.");
                return false;
            }

            //Check for Material reference
            if (!Material)
            {
                if (!Renderer.material)
                {
                    Debug.Log("No renderer.material found.");
                    return false;
                }
                // Reading Renderer.material gives this renderer its own material instance, so
                // later texture and float changes affect only this renderer.
                Material = Renderer.material;
            }

            // The flag is set before DisableManager because the generic DisableManager returns
            // early while it is false; in this order a successful start hides the renderer and
            // applies the default image.
            Initialised = true;
            DisableManager();
            return true;
        }

        public abstract void EnableManager(MediaEntity entity);

        public abstract void DisableManager();

        public abstract bool CheckValidEntity(MediaEntity entity);

        public virtual bool IsSupported() { return false; }

        /// <summary>
        /// Assign media texture to renderer material,
        /// Check there material property exists, if not use default
        /// </summary>
        /// <param name="material">Renderer material</param>
        /// <param name="property">Property override</param>
        /// <param name="texture">Texture being applied</param>
        protected void AssignMaterialTexture(Material material, string property, Texture texture)
        {
            if (string.IsNullOrEmpty(property) == false)
            {
                if (material.HasProperty(property))
                    material.SetTexture(property, texture);
                else
                {
                    Debug.Log("Property(" + property + ") is set but does not exist on Material(" + material + "), defaulting.");
                    material.mainTexture = texture;
                }
            }
            else material.mainTexture = texture;
        }
        #endregion

        #region Spherical Conversion
        static readonly float SPHERICAL_RADIUS = 8f;
        public virtual Vector3 ConvertPosition(Vector2 position)
        {
            return new Vector3(position.x, position.y, 0);
        }

        /// <summary>
        /// Mathf.Lerp clamps t to 0..1 and n runs from 0 to 2, so for y from -1 to 0 left and right
        /// are pinned to 0.5. Tracing (0, 0): left is 0.5 and n is 1, so left stays 0.5; f is 0, so
        /// right is 0.5; Up is 1; Rotation is (-1, 2, 1) + (1, -1, -1) = (0, 1, 0), which gives (0,
        /// 8, 0).
        /// </summary>
        protected Vector3 SphericalConversion(Vector2 inputVector)
        {
            //North/South poles;
            var left = Mathf.Lerp(0, 1, (Mathf.Sin(inputVector.x * 2 * Mathf.PI) * -1 + 1) / 2);
            var n = Mathf.Cos((inputVector.y + 0.5f) / 2 * 2 * Mathf.PI) + 1;
            left = Mathf.Lerp(left, 0.5f, n);

            var f = Mathf.Lerp(0, 1, (Mathf.Sin((inputVector.x + .25f) * 2 * Mathf.PI) * -1 + 1) / 2);
            n = Mathf.Cos((inputVector.y + 0.5f) / 2 * 2 * Mathf.PI) + 1;
            var right = Mathf.Lerp(f, 0.5f, n);

            var Up = (Mathf.Cos(inputVector.y / 2 * 2 * Mathf.PI) + 1) / 2;
            var Rotation = new Vector3(-2 * left, 2 * Up, 2 * right) + new Vector3(1, -1, -1);
            Rotation.z = -Rotation.z;

            return Rotation.normalized * SPHERICAL_RADIUS;
        }
        #endregion
    }

    public abstract class MediaEntityManager<T> : MediaEntityManager where T : MediaEntity
    {
        protected T CastEntity;

        public override void EnableManager(MediaEntity entity)
        {
            // A wrong-type entity, or a call before Initialise, returns with no change and leaves
            // CastEntity as it was.
            if (CheckValidEntity(entity) == false || !Initialised) return;

            CastEntity = entity as T;
            Renderer.enabled = true;

            Material.SetFloat("_StereoScopic", CastEntity.ScopicMode == ScopicModes.Mono ? 0 : 1);
        }

        public override void DisableManager()
        {
            if (Initialised == false) return;

            Renderer.enabled = false;
            CastEntity = null;
            AssignMaterialTexture(Material, MaterialProperty, DefaultImage);
        }

        public override bool CheckValidEntity(MediaEntity entity)
        {
            // This is an exact type match, so an entity of a type derived from T is rejected.
            // GetValidManager returns the first active manager that answers true.
            return entity.GetType() == typeof(T);
        }
    }
}
