/*
 * Gives a test harness with two on-screen buttons that load or save a serializable sample object
 * through Formatter, keyed by its Name, in a fixed folder.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Garrovio;

public class FormatterTest : MonoBehaviour
{
    public const string FOLDER_LOCATION = "Chuful";
    public const string FILE_EXTENSION = ".chufs";

    [SerializeField] private TestFormattedClass formattedClass;

    private void OnGUI()
    {
        if (GUI.Button(new Rect(10, 10, 50, 50), "Load"))
        {
            Debug.Log("Clicked the button with an image");
            Load();
        }

        if (GUI.Button(new Rect(10, 70, 50, 30), "Save"))
        {
            Debug.Log("Clicked the button with text");
            Save();
        }
    }

    void Load()
    {
        // The current Name is the lookup key, so it must be set before loading. The loaded object
        // replaces the whole field.
        formattedClass = Formatter.Load<TestFormattedClass>(formattedClass.Name, FOLDER_LOCATION);
    }

    void Save()
    {
        Formatter.Save(formattedClass, formattedClass.Name, FOLDER_LOCATION);
    }

     /// <summary>
     /// Builds the folder path under persistentDataPath and creates the directory if it is absent.
     /// </summary>
     string ResolveFolder()
    {
        string folderPath = string.Format("{0}/{1}/", Application.persistentDataPath, FOLDER_LOCATION);

        if (!System.IO.Directory.Exists(folderPath))
        {
            System.IO.Directory.CreateDirectory(folderPath);
        }
        return folderPath + "/";
    }
}

[Serializable]
public class TestFormattedClass : IFormatter
{
    public string Name;
    public int PropertyIntA;
    public int PropertyIntB;
    public List<TestFormattedObject> Objects;

    public void Update(IFormatter from)
    {
        // The cast throws InvalidCastException if another IFormatter type is passed in.
        var data = (TestFormattedClass)from;

        Name = data.Name;
        PropertyIntA = data.PropertyIntA;
        PropertyIntB = data.PropertyIntB;
        // This is a fresh list holding the same element references, so adding to or removing from
        // the source list later does not affect it. The List constructor throws if data.Objects is
        // null.
        Objects = new List<TestFormattedObject>(data.Objects);
    }
}

[Serializable]
public class TestFormattedObject
{
    public float X;
    public float Y;
    public float Z;
}
