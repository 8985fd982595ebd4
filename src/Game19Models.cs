using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One round of the picture quiz (Data.answers): its id and its answer pictures.
/// </summary>
[Serializable]
public class Answer
{
    public int? id;
    public List<Node> resource;
}

/// <summary>
/// An answer picture: its word, whether it is the right one, and where it stands.
/// </summary>
[Serializable]
public class Node
{
    public string text;
    public bool value;
    public List<Vector3> localPos;
}

/// <summary>
/// The picture quiz's state: the sum of its round points, and the index of the right answer of
/// the round shown.
/// </summary>
public static class ResultQA
{
    public static float point;
    public static int res;
}

/// <summary>
/// The AI talk service's answer to a message: the thread, the tutor's spoken reply (base64) and
/// whether the talk is over.
/// </summary>
[Serializable]
public class AIRespondResult
{
    public int code;
    public AIRespondData data;
}

[Serializable]
public class AIRespondData
{
    public string threadId;
    public string audioData;
    public bool isFinal;
}
