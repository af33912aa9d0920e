namespace UnityAccessBrick.Objects
{
    /// <summary>
    /// Contains the existing DTM types
    /// </summary>
    public enum eDTMType
    {
        /// <summary>
        /// Default value (0), used for any type the suite reports that is not mapped.
        /// </summary>
        DTMTYPE_UNKNOWN,
        DTMTYPE_COMMUNICATION,
        DTMTYPE_GATEWAY,
        DTMTYPE_BLOCK,
        DTMTYPE_MODULE,
        DTMTYPE_DEVICE
    }
}
