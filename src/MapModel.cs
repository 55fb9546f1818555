/*
 * Plain data holder for a map id, a resource flag and a path.
 */
using UnityEngine;

public class MapModel 
{
    public int idmap;
    public bool isResource;
    public string path;
}
