/*
 * Asset holding every dinosaur record as one list, creatable from Unity's Create menu.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "data_dinosaur_all", menuName = "DinosaurDataList")]
public class DinosaurDataList : ScriptableObject
{
    public List<DinosaurData> DinosaurDatas;
}
