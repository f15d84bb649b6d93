/*
 * Holds a readonly list of Task objects, so the list can be edited but never replaced.
 */
using System.Collections.Generic;
using UnityEngine;

public class TaskData
{
    public readonly List<Task> taskDataList = new List<Task>();
}
