/*
 * Asset holding every map record as one list, creatable from Unity's Create menu.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "data_map_all", menuName = "MapDataList")]
public class MapDataList : ScriptableObject
{
    public List<MapData> MapDatas;
}
