using Newtonsoft.Json;
using System.Runtime.Serialization.Json;


namespace SnagitCommonDotNet.Utilities
{
    /// <summary>
    /// An interface for an object that knows how to serialize and deserialize MyColors
    /// </summary>
    public interface IMyColorsSerialization
    {
        /// <summary>
        /// Serializes the my colors to a string.
        /// </summary>
        /// <param name="myColors">the colors</param>
        /// <returns>a string</returns>
        string Serialize(MyColors myColors);

        /// <summary>
        /// Deserializes the string into the my colors object.
        /// </summary>
        /// <param name="json">the string to serialize</param>
        /// <returns>the my colors object</returns>
        MyColors Deserialize(string json);
    }
}
