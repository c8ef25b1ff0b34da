/*
 * Unity asset that holds a serialized list of file name strings.
 */
using System.Collections.Generic;
using UnityEngine;

public class FileNameList : ScriptableObject
{
	public List<string> fileNameList = new List<string>();
}
