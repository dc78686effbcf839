using UnityEngine;

namespace Assets.Code.GameLogic
{
    /// <summary>
    /// Base of the game's data assets. Asset loads the one stored in Resources under T's name, or,
    /// when there is none, makes one with T's field defaults.
    /// </summary>
    public class AutoSerializedAsset<T> : Object where T : AutoSerializedAsset<T>, new()
    {
        private static T _asset;

        public static T Asset
        {
            get
            {
                if (_asset == null)
                {
                    _asset = Resources.Load<T>(typeof(T).Name);
                }
                if (_asset == null)
                {
                    _asset = new T { name = typeof(T).Name };
                }
                return _asset;
            }
        }
    }
}
