using System;
using UnityEngine;

internal static class MonoDebug
{
    static bool isOn = true;

    static bool IsMonoDebugOn()
    {
        isOn = PlayerPrefs.GetInt("isOn") != 0;
        if (isOn)
            return true;
        else
            return false;
    }

    static bool isEditor()
    {
        // The Editor defines its target's symbols too, so it is checked first. A device build logs
        // nothing; the Editor and a build for no device (this .NET build) do.
        bool isEditor = true;
#if UNITY_EDITOR
        isEditor = true;
#elif UNITY_STANDALONE || UNITY_IOS || UNITY_ANDROID
        isEditor = false;
#endif
        return isEditor;
    }

    internal static void Assert(bool condition, bool ShowDebug = true)
    {
        if (ShowDebug && IsMonoDebugOn() && isEditor())
            UnityEngine.Debug.Assert(condition);
    }

    internal static void AssertFormat(bool condition, String format, bool ShowDebug = true, params object[] args)
    {
        if (ShowDebug && IsMonoDebugOn() && isEditor())
            UnityEngine.Debug.AssertFormat(condition, format, args);
    }

    internal static void LogAssertion(System.Object message, bool ShowDebug = true)
    {
        if (ShowDebug && IsMonoDebugOn() && isEditor())
            UnityEngine.Debug.LogAssertion(message);
    }

    internal static void LogAssertionFormat(String format, bool ShowDebug = true, params object[] args)
    {
        if (ShowDebug && IsMonoDebugOn() && isEditor())
            UnityEngine.Debug.LogAssertionFormat(format, args);
    }

    internal static void Log(System.Object message, bool ShowDebug = true)
    {
        if (ShowDebug && IsMonoDebugOn() && isEditor())
            UnityEngine.Debug.Log(message);
    }

    internal static void Log(System.Object message, int _size, bool isItalic = false, bool isBold = false, bool ShowDebug = true)
    {
        if (ShowDebug && IsMonoDebugOn() && isEditor())
        {
            if (_size > 26)
                _size = 26;
            if (isItalic && !isBold)
                UnityEngine.Debug.Log("<i><size=" + _size + ">" + message + "</size></i>");
            else if (isBold && !isItalic)
                UnityEngine.Debug.Log("<b><size=" + _size + ">" + message + "</size></b>");
            else if (isItalic & isBold)
                UnityEngine.Debug.Log("<i><b><size=" + _size + ">" + message + "</size></b></i>");
            else
                UnityEngine.Debug.Log("<size=" + _size + ">" + message + "</size>");
        }
    }

    internal static void Log(System.Object message, int _size, UnityEngine.Color _color, bool isItalic = false, bool isBold = false, bool ShowDebug = true)
    {
        if (ShowDebug && IsMonoDebugOn() && isEditor())
        {
            if (_size > 26)
                _size = 26;
            string hexCol = string.Format("#{0:X2}{1:X2}{2:X2}", (byte)(_color.r * 255), (byte)(_color.g * 255), (byte)(_color.b * 255));
            if (isItalic && !isBold)
                UnityEngine.Debug.Log("<i><color=" + hexCol + "><size=" + _size + ">" + message + "</size></color></i>");
            else if (isBold && !isItalic)
                UnityEngine.Debug.Log("<b><color=" + hexCol + "><size=" + _size + ">" + message + "</size></color></b>");
            else if (isItalic & isBold)
                UnityEngine.Debug.Log("<i><b><color=" + hexCol + "><size=" + _size + ">" + message + "</size></color></b></i>");
            else
                UnityEngine.Debug.Log("<size=" + _size + "><color=" + hexCol + ">" + message + "</color></size>");
        }
    }

    internal static void LogGreen(System.Object message, bool ShowDebug = true)
    {
        if (ShowDebug && IsMonoDebugOn() && isEditor())
        {
            UnityEngine.Color _color = UnityEngine.Color.green;
            UnityEngine.Debug.Log(String.Format("<color=#{0:X2}{1:X2}{2:X2}>{3}</color>", (byte)(_color.r * 255), (byte)(_color.g * 255), (byte)(_color.b * 255), message));
        }
    }

    internal static void LogBlue(System.Object message, bool ShowDebug = true)
    {
        if (ShowDebug && IsMonoDebugOn() && isEditor())
        {
            UnityEngine.Color _color = UnityEngine.Color.blue;
            UnityEngine.Debug.Log(String.Format("<color=#{0:X2}{1:X2}{2:X2}>{3}</color>", (byte)(_color.r * 255), (byte)(_color.g * 255), (byte)(_color.b * 255), message));
        }
    }

    internal static void LogCyan(System.Object message, bool ShowDebug = true)
    {
        if (ShowDebug && IsMonoDebugOn() && isEditor())
        {
            UnityEngine.Color _color = UnityEngine.Color.cyan;
            UnityEngine.Debug.Log(String.Format("<color=#{0:X2}{1:X2}{2:X2}>{3}</color>", (byte)(_color.r * 255), (byte)(_color.g * 255), (byte)(_color.b * 255), message));
        }
    }

    internal static void LogGray(System.Object message, bool ShowDebug = true)
    {
        if (ShowDebug && IsMonoDebugOn() && isEditor())
        {
            UnityEngine.Color _color = UnityEngine.Color.gray;
            UnityEngine.Debug.Log(String.Format("<color=#{0:X2}{1:X2}{2:X2}>{3}</color>", (byte)(_color.r * 255), (byte)(_color.g * 255), (byte)(_color.b * 255), message));
        }
    }

    internal static void LogGrey(System.Object message, bool ShowDebug = true)
    {
        if (ShowDebug && IsMonoDebugOn() && isEditor())
        {
            UnityEngine.Color _color = UnityEngine.Color.grey;
            UnityEngine.Debug.Log(String.Format("<color=#{0:X2}{1:X2}{2:X2}>{3}</color>", (byte)(_color.r * 255), (byte)(_color.g * 255), (byte)(_color.b * 255), message));
        }
    }

    internal static void LogMagenta(System.Object message, bool ShowDebug = true)
    {
        if (ShowDebug && IsMonoDebugOn() && isEditor())
        {
            UnityEngine.Color _color = UnityEngine.Color.magenta;
            UnityEngine.Debug.Log(String.Format("<color=#{0:X2}{1:X2}{2:X2}>{3}</color>", (byte)(_color.r * 255), (byte)(_color.g * 255), (byte)(_color.b * 255), message));
        }
    }

    internal static void LogWhite(System.Object message, bool ShowDebug = true)
    {
        if (ShowDebug && IsMonoDebugOn() && isEditor())
        {
            UnityEngine.Color _color = UnityEngine.Color.white;
            UnityEngine.Debug.Log(String.Format("<color=#{0:X2}{1:X2}{2:X2}>{3}</color>", (byte)(_color.r * 255), (byte)(_color.g * 255), (byte)(_color.b * 255), message));
        }
    }

    internal static void LogRed(System.Object message, bool ShowDebug = true)
    {
        if (ShowDebug && IsMonoDebugOn() && isEditor())
        {
            UnityEngine.Color _color = UnityEngine.Color.red;
            UnityEngine.Debug.Log(String.Format("<color=#{0:X2}{1:X2}{2:X2}>{3}</color>", (byte)(_color.r * 255), (byte)(_color.g * 255), (byte)(_color.b * 255), message));
        }
    }

    internal static void LogYellow(System.Object message, bool ShowDebug = true)
    {
        if (ShowDebug && IsMonoDebugOn() && isEditor())
        {
            UnityEngine.Color _color = UnityEngine.Color.yellow;
            UnityEngine.Debug.Log(String.Format("<color=#{0:X2}{1:X2}{2:X2}>{3}</color>", (byte)(_color.r * 255), (byte)(_color.g * 255), (byte)(_color.b * 255), message));
        }
    }

    internal static void LogColor(System.Object message, UnityEngine.Color _color, bool ShowDebug = true)
    {
        if (ShowDebug && IsMonoDebugOn() && isEditor())
        {
            UnityEngine.Debug.Log(String.Format("<color=#{0:X2}{1:X2}{2:X2}>{3}</color>", (byte)(_color.r * 255), (byte)(_color.g * 255), (byte)(_color.b * 255), message));
        }
    }

    internal static void LogFormat(String format, bool ShowDebug = true, params object[] args)
    {
        if (ShowDebug && IsMonoDebugOn() && isEditor())
            UnityEngine.Debug.LogFormat(format, args);
    }

    internal static void LogError(System.Object message, bool ShowDebug = true)
    {
        if (ShowDebug && IsMonoDebugOn() && isEditor())
            UnityEngine.Debug.LogError(message);
    }

    internal static void LogErrorFormat(String format, bool ShowDebug = true, params object[] args)
    {
        if (ShowDebug && IsMonoDebugOn() && isEditor())
            UnityEngine.Debug.LogErrorFormat(format, args);
    }

    internal static void LogWarning(System.Object message, bool ShowDebug = true)
    {
        if (ShowDebug && IsMonoDebugOn() && isEditor())
            UnityEngine.Debug.LogWarning(message);
    }

    internal static void LogWarningFormat(String format, bool ShowDebug = true, params object[] args)
    {
        if (ShowDebug && IsMonoDebugOn() && isEditor())
            UnityEngine.Debug.LogWarningFormat(format, args);
    }

    internal static void LogException(Exception exception, bool ShowDebug = true)
    {
        if (ShowDebug && IsMonoDebugOn() && isEditor())
            UnityEngine.Debug.LogException(exception);
    }

    internal static void DrawLine(Vector3 start, Vector3 end, bool ShowDebug = true)
    {
        if (ShowDebug && IsMonoDebugOn() && isEditor())
            UnityEngine.Debug.DrawLine(start, end);
    }

    internal static void DrawLine(Vector3 start, Vector3 end, Color color, bool ShowDebug = true)
    {
        if (ShowDebug && IsMonoDebugOn() && isEditor())
            UnityEngine.Debug.DrawLine(start, end, color);
    }

    internal static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool ShowDebug = true)
    {
        if (ShowDebug && IsMonoDebugOn() && isEditor())
            UnityEngine.Debug.DrawLine(start, end, color, duration);
    }

    internal static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool deapthTest, bool ShowDebug = true)
    {
        if (ShowDebug && IsMonoDebugOn() && isEditor())
            UnityEngine.Debug.DrawLine(start, end, color, duration, deapthTest);
    }

    internal static void DrawRay(Vector3 start, Vector3 dir, bool ShowDebug = true)
    {
        if (ShowDebug && IsMonoDebugOn() && isEditor())
            UnityEngine.Debug.DrawRay(start, dir);
    }

    internal static void DrawRay(Vector3 start, Vector3 dir, Color color, bool ShowDebug = true)
    {
        if (ShowDebug && IsMonoDebugOn() && isEditor())
            UnityEngine.Debug.DrawRay(start, dir, color);
    }

    internal static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool ShowDebug = true)
    {
        if (ShowDebug && IsMonoDebugOn() && isEditor())
            UnityEngine.Debug.DrawRay(start, dir, color, duration);
    }

    internal static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool deapthTest, bool ShowDebug = true)
    {
        if (ShowDebug && IsMonoDebugOn() && isEditor())
            UnityEngine.Debug.DrawRay(start, dir, color, duration, deapthTest);
    }
}
