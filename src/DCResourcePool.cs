/*
 * Keeps pools of reusable GameObject instances, one pool per prefab name, each loaded from a
 * Resources path. On Start, every entry of the inspector-set initData is registered through
 * addPrefab, which builds a PrefabData that instantiates baseNumber inactive copies up front.
 * getNextObject looks the name up, activates an inactive copy and returns it, or instantiates a
 * new one when all copies are active. An object becomes free again only when other code
 * deactivates it.
 */
using UnityEngine;
using System.Collections.Generic;

public class DCResourcePool : DCBase
{
    [System.Serializable]
    public class PrefabData
    {
        public string prefabName;
        public string pathName;
        public int baseNumber;

        protected List<GameObject> instances;

        /// <summary>
        /// This constructor leaves instances null; only the three-argument constructor calls init,
        /// so pool entries are always built through that one.
        /// </summary>
        public PrefabData()
        {
        }

        public PrefabData( string name, string path, int number )
        {
            this.prefabName = name;
            this.pathName = path;
            this.baseNumber = number;

            init();
        }

        /// <summary>
        /// Activates and returns the first inactive instance in list order; with 3 instances where
        /// only the second is inactive, the second is returned. If none is inactive, the list grows
        /// by one new instance.
        /// </summary>
        public GameObject getNext()
        {
            for( int i=0; i<this.instances.Count; i++ )
            {
                if( !instances[i].activeSelf )
                {
                    instances[i].SetActive( true );
                    return instances[i];
                }
            }

            GameObject result = createInstance();
            result.SetActive( true );
            instances.Add( result );

            return result;
        }

        protected void init()
        {
            if( string.IsNullOrEmpty( this.prefabName ) || string.IsNullOrEmpty( this.pathName ) )
            {
                return;
            }

            // A negative count is treated as zero, so the list starts empty and getNext creates
            // instances on demand.
            if( this.baseNumber < 0 )
            {
                this.baseNumber = 0;
            }

            this.instances = new List<GameObject>( this.baseNumber );
            for( int i=0; i<this.baseNumber; i++ )
            {
                this.instances.Add( this.createInstance() );
            }
        }

        protected GameObject createInstance()
        {
            // The prefab is loaded again on every call; each copy starts inactive so it counts as
            // free until getNext hands it out.
            GameObject prefab = Resources.Load<GameObject>( pathName );
            GameObject result = GameObject.Instantiate(prefab) as GameObject;
            result.SetActive( false );
            return result;
        }
    }

    public DCResourcePool.PrefabData[] initData;

    private bool _isReady;
    private Dictionary<string, PrefabData> _pool = new Dictionary<string, PrefabData>();
    
    public bool isReady
    {
        get{ return _isReady; }
    }

    public void addPrefab( DCResourcePool.PrefabData data )
    {
        addPrefab( data.prefabName, data.pathName, data.baseNumber );
    }

    public void addPrefab( string prefabName, string pathName, int baseNumber )
    {
        // The first registration under a name wins; later ones with the same name only log a
        // warning.
        if( _pool.ContainsKey( prefabName ) )
        {
            Debug.LogWarning("[DCResourcePool] Add prefab but it's already exists");
            return;
        }

        // A new PrefabData is built from the passed values, so the instances are created here and
        // not in the passed object.
        PrefabData data = new PrefabData( prefabName, pathName, baseNumber );
        this._pool.Add( prefabName, data );
    }

    public GameObject getNextObject( string prefabName )
    {
        if( !this._pool.ContainsKey( prefabName ) )
        {
            Debug.LogWarning("[DCResourcePool] Get object with unknown prefabName");
            return null;
        }

        return this._pool[ prefabName ].getNext();
    }
    
    public List<GameObject> getNextObject( string prefabName, int number )
    {
        if( !this._pool.ContainsKey( prefabName ) )
        {
            Debug.LogWarning("[DCResourcePool] Get object with unknown prefabName");
            return null;
        }

        // Zero or negative counts are raised to 1, so this overload always returns at least one
        // object for a known name.
        if( number <= 1 )
        {
            number = 1;
        }
        
        List<GameObject> result = new List<GameObject>( number );
        for( int i = 0; i<number; i++ )
        {
            // Each getNext call activates the object it returns, so one batch never contains the
            // same instance twice; asking for 3 with 1 free copy reuses that copy and instantiates
            // 2.
            result.Add( this._pool[ prefabName ].getNext() );
        }
        
        return result;
    }

    ///////// MonoBehaviours ///////////// 

    private void Start()
    {
        init();
    }

    private void init()
    {
        // isReady stays false while the initial instances are created and becomes true only after
        // all initData entries are registered.
        this._isReady = false;

        if( null != this.initData )
        {
            for( int i=0; i<this.initData.Length; i++ )
            {
                this.addPrefab( this.initData[i] );
            }
        }

        this._isReady = true;
    }
}
