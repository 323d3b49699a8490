/*
 * Loads the question bank from StreamingAssets and serves random questions. Init starts an
 * asynchronous load of Datas/question.json and Datas/language.json through coroutines. The text is split into separate
 * JSON objects that fill a dictionary keyed by id, and onInited runs once the load is done.
 * GetQuestionRandom and GetLanguage read those dictionaries, so they belong after onInited.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;

public class DataBase
{
    public int id;
}
/// <summary>
/// 题库数据
/// </summary>
public class QuestionData : DataBase
{
    //题目
    public string title;
    //选项1
    public string select1;
    //选项2
    public string select2;
    //选项3
    public string select3;
    //选项4
    public string select4;
    //正确答案
    public int answer;
}
/// <summary>
/// 语言数据
/// </summary>
public class LanguageMeta : DataBase
{
    //描述
    public List<string> desc;
}
/// <summary>
/// 游戏数据管理
/// </summary>
public class GameDatas
{
    private static GameDatas s_instance = null;
    public static GameDatas instance
    {
        get
        {
            if(s_instance==null)
            {
                s_instance = new GameDatas();
            }
            return s_instance;
        }
    }
    //题库数据
    private Dictionary<int, QuestionData> mQuestionData = new Dictionary<int, QuestionData>();

    //语言数据
    private Dictionary<int, LanguageMeta> mLanguageDatas = new Dictionary<int, LanguageMeta>();
    private GameDatas() { }

    public void Init(System.Action onInited)
    {
        // Counts pending tasks: one for Init itself plus one per InitJson call. The load's
        // callback and the trailing action() each subtract one, so onInited runs only after both.
        // Another loaded file would need its own ++count before its InitJson.
        int count = 1;
        System.Action action = ()=>
        {
            if(--count <= 0  )
            {
                if(onInited!=null)
                {
                    onInited();
                }
            }
        };
        ++count;
       Debug.Log( " -------------- init  ");
        InitJson<QuestionData>("question.json", mQuestionData, action);
        ++count;
        InitJson<LanguageMeta>("language.json", mLanguageDatas, action);
        action();
    }

    /// <summary>
    /// 随机获取一个题目数据
    /// </summary>
    /// <returns></returns>
    public QuestionData GetQuestionRandom()
    {
        // Integer Random.Range excludes its upper bound, so Count + 1 draws ids 1 to 5 of 5 questions;
        // an id that is not a key, as in an empty bank, gives null.
        int index = Random.Range(1, mQuestionData.Count + 1);
        mQuestionData.TryGetValue(index, out var data);
        return data;
    }

    /// <summary>
    /// 获取语言数据
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public LanguageMeta GetLanguage(int id)
    {
        if(!mLanguageDatas.TryGetValue(id,out var meta))
        {
            return null;
        }

        return meta;
    }

    private void InitJson<T>(string file, Dictionary<int, T> dict, System.Action callback) where T : DataBase
    {
        CoroutineRunner.Start(LoadJson(file,( string json)=> {
            ReadFromString(json, dict);
            // Runs even when the file was empty or unreadable, so initialisation still finishes
            // with fewer or no questions.
            callback();
            //完成处理
        }));
    }

    private void InitJson<T>(string file, System.Action<T> callback)where T: class
    {
        CoroutineRunner.Start(LoadJson(file, (string json) => {
           callback( string.IsNullOrEmpty(json) ? null : JsonUtility.FromJson<T>(json));
        }));
    }

    IEnumerator LoadJson(string file,System.Action<string> callback)
    {
        string filePath = Application.streamingAssetsPath +"/Datas/"  + file;

        
        WWW www = new WWW(filePath);
        yield return www;
        callback( www.text );
        www.Dispose();
    }

    /// <summary>
    /// Reads text made of JSON objects placed one after another and separated by whitespace. For
    /// example, {"id":1} newline {"id":2} is cut into {"id":1} and {"id":2}. Each piece is parsed
    /// on its own. If a piece fails to parse or repeats an id, the exception is logged and that
    /// piece is skipped.
    /// </summary>
    public static bool ReadFromString<T>(string content, Dictionary<int,T> dict) where T : DataBase
    {
        if (string.IsNullOrEmpty(content))
            return false;

        string reg = @"\}\s+\{";
        Regex splitReg = new Regex(reg);

        int curPos = 0;
        while (true)
        {
            bool isEnd = false;
            int spliterStart = -1;
            int spliterEnd = -1;
            var match = splitReg.Match(content, curPos);
            if (match != null && match.Success)
            {
                // spliterStart falls just after the closing brace and spliterEnd on the next
                // opening brace, so each slice keeps its own braces.
                spliterStart = match.Index + 1;
                spliterEnd = spliterStart + match.Length - 2;
            }
            if (spliterStart < 0)
            {
                isEnd = true;
                spliterStart = content.Length;
            }

            string str = content.Substring(curPos, spliterStart - curPos);

            try
            {
                var meta = JsonUtility.FromJson<T>(str);
                if (meta != null)
                {
                    dict.Add(meta.id, meta);
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogException(ex);
            }

            if (isEnd)
                break;
            curPos = spliterEnd;
        }

        return true;
    }

}
