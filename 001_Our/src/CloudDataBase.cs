namespace Our
{
    using Newtonsoft.Json;
    using UnityEngine;

    //-----------------------------------------------------------------------------
    [JsonObject( MemberSerialization.OptIn )]
    public abstract class CloudDataBase : ScriptableObject
    {
        //-----------------------------------------------------------------------------
        public abstract string CloudDataKey { get; }


        //-----------------------------------------------------------------------------
        private const string TAG = "CloudDataBase: ";
    }
}
