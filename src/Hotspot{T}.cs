/*
 * Typed hotspot that stores its data both as T and as RawData; null data deactivates it, otherwise
 * it repositions from PositionV2 and then activates.
 */
namespace ElreTix
{
    public abstract class Hotspot<T> : Hotspot where T : MappedData
    {
        protected T CastData;

        public virtual void AssignData(T data)
        {
            CastData = data;
            RawData = data;

            if (CastData == null)
            {
                SetActive(false);
                return;
            }
            
            RePosition(CastData.PositionV2);
            SetActive(true);
        }

        public override void ClearData()
        {
            CastData = null;
            base.ClearData();
        }
    }
}
