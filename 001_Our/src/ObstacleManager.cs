/*
 * Keeps the registry of GridActor obstacles through the GameObjectManager base and tells each
 * registered IListener about every Register and Unregister call. The static SpawnObstacle
 * overloads instantiate the prefab loaded from an ObstacleDataHandler and return its GridActor
 * component. They do not register the new obstacle themselves.
 */
using UnityEngine;
using Quanolix.Utility;

namespace Our
{
    public class ObstacleManager : GameObjectManager<GridActor, ObstacleManager>
    {
        protected System.Collections.Generic.List<IListener> _Listeners = new System.Collections.Generic.List<IListener>();

        protected override string TAG()
        {
            return "ObstacleManager: ";
        }

        public System.Collections.Generic.List<GridActor> AllObstacles
        {
            get { return ObjectList; }
        }

        /// <summary>
        /// Empty override, so the base Start is not called.
        /// </summary>
        protected override void Start()
        {
        }

        public override bool Register(GridActor obstacle)
        {
            // Listeners are notified after the base call, whatever it returns.
            bool success = base.Register(obstacle);

            foreach (IListener listener in _Listeners)
                listener.OnObstacleAdded(obstacle);

            return success;
        }

        public override bool Unregister(GridActor obstacle)
        {
            bool success = base.Unregister(obstacle);

            foreach (IListener listener in _Listeners)
                listener.OnObstacleRemoved(obstacle);

            return success;
        }

        public void AddListener(IListener listener)
        {
            _Listeners.AddWithoutDuplicate(listener);
        }

        public void RemoveListener(IListener listener)
        {
            _Listeners.Remove(listener);
        }

        protected override void Awake()
        {
            base.Awake();

            // Set after base.Awake, so this value replaces any value base.Awake assigned.
            GameObjectTag = "Obstacle";
        }

        public static GridActor SpawnObstacle(ObstacleDataHandler data,
           Vector3 position, Quaternion rotation)
        {
            GameObject go = GameObject.Instantiate(
             data.SpawnPrefabRef.Load<GameObject>(), position, rotation) as GameObject;

            // GetComponent gives null when the instantiated root has no GridActor.
            GridActor actor = go.GetComponent<GridActor>();

            return actor;
        }

        public static GridActor SpawnObstacle(ObstacleDataHandler data)
        {
            GameObject go = GameObject.Instantiate(data.SpawnPrefabRef.Load<GameObject>()) as GameObject;

            GridActor actor = go.GetComponent<GridActor>();

            return actor;
        }

        /// <summary>
        /// Implemented by objects passed to AddListener; both callbacks run synchronously inside
        /// Register and Unregister.
        /// </summary>
        public interface IListener
        {
            void OnObstacleAdded(GridActor obstacle);
            void OnObstacleRemoved(GridActor obstacle);
        }
    }
}
