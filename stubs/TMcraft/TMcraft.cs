// Stand-in for the robot host's SDK (namespace TMcraft). The host program is not rebuilt: this
// holds only the types and members that this project calls, in the forms its call sites force.
// Providers keep what they are given in memory and print one line per call. The certificate
// check (Internal) always refuses: nothing may pass it.
using System;
using System.Collections.Generic;

namespace TMcraft
{
    public enum IO_TYPE
    {
        DO,
        VIRTUAL
    }

    /// <summary>
    /// A request for a robot object's property; the reply carries the value in ReturnString.
    /// </summary>
    public class ObjectRequest
    {
        public string ObjectType { get; set; }
        public string ObjectName { get; set; }
        public string PropertyName { get; set; }
        public string ObjectArrayIndex { get; set; }
        public string ReturnString { get; set; }
    }

    public interface ITMcraftToolbarEntry
    {
        void InitializeToolbar(TMcraftToolbarAPI api);
    }

    public interface ITMcraftNodeEntry
    {
        void InitializeNode(TMcraftNodeAPI api);
        void InscribeScript(ScriptWriteProvider provider);
    }

    /// <summary>
    /// The toolbar API. Robot objects are answered from a store that the creator fills with
    /// StoreObject; an unknown object answers an empty ReturnString.
    /// </summary>
    public class TMcraftToolbarAPI
    {
        private readonly Dictionary<string, string> robotObjects = new Dictionary<string, string>();

        private static string Key(string objectType, string objectName, string propertyName, string objectArrayIndex)
        {
            return objectType + "/" + objectName + "/" + propertyName + "/" + objectArrayIndex;
        }

        public void StoreObject(string objectType, string objectName, string propertyName, string objectArrayIndex, string value)
        {
            robotObjects[Key(objectType, objectName, propertyName, objectArrayIndex)] = value;
        }

        public void HideOuterShell()
        {
            Console.WriteLine("TMcraft: HideOuterShell");
        }

        /// <summary>
        /// Answers the request on the caller's thread.
        /// </summary>
        public void GetObjectFromRobot(ObjectRequest request, Action<ObjectRequest, ObjectRequest> callback)
        {
            string value;
            robotObjects.TryGetValue(Key(request.ObjectType, request.ObjectName, request.PropertyName, request.ObjectArrayIndex), out value);
            ObjectRequest response = new ObjectRequest()
            {
                ObjectType = request.ObjectType,
                ObjectName = request.ObjectName,
                PropertyName = request.PropertyName,
                ObjectArrayIndex = request.ObjectArrayIndex,
                ReturnString = value ?? ""
            };
            Console.WriteLine("TMcraft: GetObjectFromRobot " + request.ObjectName + "[" + request.ObjectArrayIndex + "]." + request.PropertyName + " = \"" + response.ReturnString + "\"");
            callback(request, response);
        }
    }

    public class IOProvider
    {
        /// <summary>
        /// The last value written to each output, keyed by type, module and channel.
        /// </summary>
        public Dictionary<(IO_TYPE, int, int), bool> Outputs { get; } = new Dictionary<(IO_TYPE, int, int), bool>();

        public void WriteDigitOutput(IO_TYPE type, int module, int channel, bool value)
        {
            Outputs[(type, module, channel)] = value;
            Console.WriteLine("TMcraft: WriteDigitOutput " + type + " " + module + " " + channel + " " + value);
        }
    }

    public class VariableProvider
    {
        public Dictionary<string, string> ProjectVariables { get; } = new Dictionary<string, string>();

        public void ChangeProjectVariableValue(List<string[]> variables)
        {
            foreach (string[] variable in variables)
            {
                ProjectVariables[variable[0]] = variable[1];
            }
            Console.WriteLine("TMcraft: ChangeProjectVariableValue " + variables.Count + " variable(s)");
        }
    }

    public class RobotStatusProvider
    {
        public string CurrentBase { get; private set; }
        public string CurrentTcp { get; private set; }

        /// <summary>
        /// Returns 0: the change was taken.
        /// </summary>
        public uint SetCurrentBase(string name)
        {
            CurrentBase = name;
            Console.WriteLine("TMcraft: SetCurrentBase " + name);
            return 0;
        }

        public uint SetCurrentTcp(string name)
        {
            CurrentTcp = name;
            Console.WriteLine("TMcraft: SetCurrentTcp " + name);
            return 0;
        }
    }

    public class TMcraftNodeAPI
    {
        public IOProvider IOProvider { get; } = new IOProvider();
        public VariableProvider VariableProvider { get; } = new VariableProvider();
        public RobotStatusProvider RobotStatusProvider { get; } = new RobotStatusProvider();
    }

    /// <summary>
    /// Collects the lines of a node's script.
    /// </summary>
    public class ScriptWriteProvider
    {
        private readonly List<string> lines = new List<string>();

        public void AppendLine(string line)
        {
            lines.Add(line);
            Console.WriteLine("TMcraft: AppendLine " + line);
        }

        public string GetScript()
        {
            return string.Join(Environment.NewLine, lines);
        }
    }

    /// <summary>
    /// The host's certificate check for a program. This stand-in always refuses.
    /// </summary>
    public class Internal
    {
        public static void Call(string programName, ref string certificate)
        {
            throw new UnauthorizedAccessException("TMcraft: the certificate check for " + programName + " refused (stand-in for the host).");
        }

        public void InternalUse(ref string certificate, object editor, string script)
        {
            throw new UnauthorizedAccessException("TMcraft: the certificate check refused the script (stand-in for the host).");
        }
    }
}
