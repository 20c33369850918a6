namespace BrinoNor.classes
{
    /// <summary>
    /// An entity type by its code, as SelectionParams.CadTypes reads it.
    /// </summary>
    public class ObjType
    {
        public int code { get; set; }
    }
}
