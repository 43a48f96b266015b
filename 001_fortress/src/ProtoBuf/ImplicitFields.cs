namespace ProtoBuf
{
    /// <summary>
    /// Specifies the method used to infer field tags for members of a type
    /// </summary>
    public enum ImplicitFields
    {
        /// <summary>
        /// No members are implicitly tagged; all members require a [ProtoMember] attribute. This is the default option.
        /// </summary>
        None = 0,
        /// <summary>
        /// All public members are tagged, using ascending numbers in the order of declaration
        /// </summary>
        AllPublic = 1,
        /// <summary>
        /// All fields are tagged (regardless of visibility), using ascending numbers in the order of declaration
        /// </summary>
        AllFields = 2
    }

    /// <summary>
    /// Provides additional optional configuration options that
    /// control how members are serialized
    /// </summary>
    [System.Flags]
    public enum MemberSerializationOptions
    {
        /// <summary>
        /// No additional options; perform the default serialization
        /// </summary>
        None = 0,
        /// <summary>
        /// Indicates that repeated elements should use packed (length-prefixed)
        /// data, rather than the default repeated field behaviour. Note that this
        /// *only* impacts scalar values that are capable of using packed encoding.
        /// </summary>
        Packed = 1,
        /// <summary>
        /// Indicates that the value is required in order to pass the implicit
        /// validation for a type. This option should only be used in the context
        /// of implicitly-serialized types (i.e. the member is not decorated with
        /// [ProtoMember]).
        /// </summary>
        Required = 2,

        /// <summary>
        /// Serializes the object by reference, so a shared instance is written once and later
        /// occurrences point back to it.
        /// </summary>
        AsReference = 4,

        /// <summary>
        /// Indicates that the wire-encoding for the objects is not known in advance,
        /// and should include identification (field-tags) of the content when serializing.
        /// </summary>
        DynamicType = 8,

        /// <summary>
        /// On deserialize the existing list is replaced rather than appended to.
        /// </summary>
        OverwriteList = 16,

        /// <summary>
        /// Flag values are powers of two so they can be combined; a new option must take the next
        /// free bit, 64.
        /// </summary>
        AsReferenceHasValue = 32
    }
}
