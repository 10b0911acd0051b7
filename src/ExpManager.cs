/*
 * Maps an experience total to a rank and to the progress within that rank. It uses an ascending
 * table of rank thresholds loaded from the Data/exp JSON resource when the object is constructed.
 * Entry i holds the minimum experience for rank i + 1.
 */
using UnityEngine;
using JsonFx.Json;

public class ExpManager
{
    public class ExpData : JsonData<ExpData>
    {
        public int[] exp;
    }

    private ExpData expData;

    public ExpManager()
    {
        readExpData();
    }

    public float getExpPercent( int exp )
    {
        int rank = 0;
        return getExpPercent( exp, out rank );
    }

    /// <summary>
    /// Example with table [0, 100, 250] and exp 120: rank 2, current 100, next 250, so the result
    /// is 20 / 150 ≈ 0.133. At the top rank it returns 1, and it returns 0 with rank 1 when no
    /// table is loaded.
    /// </summary>
    public float getExpPercent( int exp, out int rank )
    {
        rank = 1;
        if (this.expData == null)
        {
            return 0.0f;
        }

        rank = getRank( exp );

        if (rank == this.expData.exp.Length)
        {
            return 1.0f;
        }

        {
            int next = this.expData.exp[rank];
            int current = this.expData.exp[rank - 1];

            return (float)(exp - current) / (float)(next - current);
        }
    }

    public bool isMaxRank( int exp )
    {
        return this.getRank( exp ) == expData.exp.Length;
    }

    public int getNextExp( int rank )
    {
        if( rank >= expData.exp.Length ) {
            return 0;
        }
        return this.expData.exp[ rank ];
    }

    /// <summary>
    /// Scans from the highest threshold down, so the first match is the highest rank reached; with
    /// [0, 100, 250], exp 250 gives rank 3 and exp below every entry gives rank 1.
    /// </summary>
    public int getRank( int exp )
    {
        if (this.expData == null)
        {
            return 1;
        }

        for (int i = this.expData.exp.Length - 1; i >= 0; i--)
        {
            if (exp >= this.expData.exp[i])
            {
                return i + 1;
            }
        }
        return 1;
    }

    private void readExpData()
    {
        // A missing or unparsable resource is only logged, leaving expData null.
        Object asset = Resources.Load("Data/exp") as TextAsset;
        if (null == asset)
        {
            Debug.LogError("[ExpManager] Load exp data failed");
            return;
        }

        try {
            this.expData = JsonReader.Deserialize<ExpData>(((TextAsset)asset).text);
        } catch (System.Exception e)
        {
            Debug.LogError("[ExpManager] Parsing exp data failed");
            Debug.LogError(e.Message);
        }
    }

    ~ExpManager()
    {
        expData = null;
    }
}
