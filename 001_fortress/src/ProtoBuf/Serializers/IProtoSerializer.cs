using System;
using ProtoBuf.Meta;

namespace ProtoBuf.Serializers
{
    /// <summary>
    /// Writes and reads one value of ExpectedType.
    /// </summary>
    internal interface IProtoSerializer
    {
        Type ExpectedType { get; }
        /// <summary>
        /// The value passed in must be of ExpectedType.
        /// </summary>
        void Write(object value, ProtoWriter dest);

        /// <summary>
        /// Parse a stream and return the decoded object
        /// value: "Provides an instance that may be used to represent the returned value"
        /// </summary>
        object Read(object value, ProtoReader source);

        /// <summary>
        /// Returns true if the Read method expects a valid instance as "value"
        /// </summary>
        bool RequiresOldValue { get; }

        /// <summary>
        /// Returns a value indicating whether this serialier is a candidate for handling null values.
        /// If false, a wrapper is added.
        /// </summary>
        bool ReturnsValue { get; }
    }
}
