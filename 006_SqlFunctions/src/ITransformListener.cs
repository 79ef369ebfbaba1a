using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Told before and after a schema or row is transformed, so it can change it.
    /// </summary>
    internal interface ITransformListener
    {
        void OnTransforming(TransformEventArgs args);
        void OnTransformed(TransformEventArgs args);
    }
}
