using System.Collections.Generic;
using System.ComponentModel;

namespace MCXShape
{
    /// <summary>
    /// The device data of a project, saved as the .mcxs XML: the controller model and expansion,
    /// its I/O channels and virtual functions, the parameters under their menus, alarms, strings
    /// and languages. The nested parts are shown expandable in the shape editor's property grid.
    /// </summary>
    public class MCXShapeData
    {
        /// <summary>Board model, a device code of Devices.ini such as "MCX08M".</summary>
        public string MCXModel { get; set; } = "";
        /// <summary>Expansion model, "NO" for none.</summary>
        public string MCXExpansion { get; set; } = "NO";
        public AnalogInputs AnalogInputInstance { get; set; } = new AnalogInputs();
        public AnalogOutputs AnalogOutputInstance { get; set; } = new AnalogOutputs();
        public DigitalInputs DigitalInputInstance { get; set; } = new DigitalInputs();
        public DigitalOutputs DigitalOutputInstance { get; set; } = new DigitalOutputs();
        public GeneralStrings GeneralStringsInstance { get; set; } = new GeneralStrings();
        /// <summary>Menus of the parameters; MenuID 1 is the root, ParentID 0 has none.</summary>
        public List<MenuElement> MenuList { get; set; } = new List<MenuElement>();
        public List<Parameter> ParamList { get; set; } = new List<Parameter>();
        public List<Alarm> AlarmList { get; set; } = new List<Alarm>();
        public List<StatusVar> StatusVarList { get; set; } = new List<StatusVar>();
        public List<Language> LanguageList { get; set; } = new List<Language>();
        /// <summary>Index in LanguageList of the language the editor shows.</summary>
        public int SelectedLanguage { get; set; }
        /// <summary>Names defined for the application; a Dependence names one of them.</summary>
        public List<string> DefineList { get; set; } = new List<string>();
    }

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class AnalogInputs
    {
        public int AvailableAnalogInputNumber { get; set; }
        public List<AnalogInputConfig> AIConfigList { get; set; } = new List<AnalogInputConfig>();
        /// <summary>Virtual functions; entry 0 stands for no function.</summary>
        public List<IOFunction> AIFunctionList { get; set; } = new List<IOFunction>();
    }

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class AnalogOutputs
    {
        public int AvailableAnalogOutputNumber { get; set; }
        public List<AnalogOutputConfig> AOConfigList { get; set; } = new List<AnalogOutputConfig>();
        public List<IOFunction> AOFunctionList { get; set; } = new List<IOFunction>();
    }

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class DigitalInputs
    {
        public int AvailableDigitalInputNumber { get; set; }
        public List<DigitalIOConfig> DIConfigList { get; set; } = new List<DigitalIOConfig>();
        public List<IOFunction> DIFunctionList { get; set; } = new List<IOFunction>();
    }

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class DigitalOutputs
    {
        public int AvailableDigitalOutputNumber { get; set; }
        public List<DigitalIOConfig> DOConfigList { get; set; } = new List<DigitalIOConfig>();
        public List<IOFunction> DOFunctionList { get; set; } = new List<IOFunction>();
    }

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class GeneralStrings
    {
        public List<DescriptionStructure> AppStringList { get; set; } = new List<DescriptionStructure>();
    }

    /// <summary>An analog input channel; TypeCode "NO" leaves it unused.</summary>
    public class AnalogInputConfig
    {
        public int Index { get; set; }
        public string TypeCode { get; set; }
        public string VariableName { get; set; }
        public string MinValue { get; set; }
        public string MaxValue { get; set; }
        public int DecimalNumber { get; set; }
        public float RangeMinPerc { get; set; }
        public float RangeMaxPerc { get; set; }
        public int Filter { get; set; }
        public bool Overrange { get; set; }
    }

    public class AnalogOutputConfig
    {
        public int Index { get; set; }
        public string TypeCode { get; set; }
        public string VariableName { get; set; }
    }

    /// <summary>A digital input or output channel; Polarity 0 normally closed, 1 normally open.</summary>
    public class DigitalIOConfig
    {
        public int Index { get; set; }
        public int Polarity { get; set; }
        public string VariableName { get; set; }
    }

    /// <summary>A virtual I/O function that channels and blocks refer to by FunctionDefine.</summary>
    public class IOFunction
    {
        public int FunctionID { get; set; }
        public string FunctionCode { get; set; }
        public string FunctionDefine { get; set; }
        public string FunctionDescription { get; set; }
        public string Dependence { get; set; }
        public List<LanguageDescription> LanguageDescriptionList { get; set; } = new List<LanguageDescription>();
    }

    public class MenuElement
    {
        public int MenuID { get; set; }
        public int ParentID { get; set; }
        public string Label { get; set; }
        public string Description { get; set; }
    }

    /// <summary>A parameter under the menu ParentID; RW 0 is writable, 1 read only.</summary>
    public class Parameter
    {
        public int ParamID { get; set; }
        public int ParentID { get; set; }
        public string Label { get; set; }
        public string VariableName { get; set; }
        public string Description { get; set; }
        public bool Enabled { get; set; }
        public bool GatewaySelected { get; set; }
        public int Decimals { get; set; }
        public int ModbusIndex { get; set; }
        public string Visibility { get; set; }
        public string TextValues { get; set; }
        public int RW { get; set; }
        public int Level { get; set; }
        public bool WritebleInOn { get; set; }
        public string VarType { get; set; }
        public string Min { get; set; }
        public string Max { get; set; }
        /// <summary>Set on the parameters the block editor makes from the logic page's hotspots.</summary>
        public bool StatusVarSelected { get; set; }
        public string Dependence { get; set; }
        public List<LanguageDescription> LanguageDescriptionList { get; set; } = new List<LanguageDescription>();
    }

    public class Alarm
    {
        public string VariableName { get; set; }
        public string Label { get; set; }
        public string Description { get; set; }
        public string Dependence { get; set; }
    }

    public class StatusVar
    {
        public string VariableName { get; set; }
        public string Description { get; set; }
    }

    /// <summary>An application string: Name is its text, VariableName its key.</summary>
    public class DescriptionStructure
    {
        public string Name { get; set; }
        public string VariableName { get; set; }
    }

    /// <summary>A language; its font is App\FontFileName (font_WE.bin when empty) with DefFileName.</summary>
    public class Language
    {
        public string Code { get; set; }
        public string FontFileName { get; set; }
        public string DefFileName { get; set; }
    }

    public class LanguageDescription
    {
        public string LanguageID { get; set; }
        public string Description { get; set; }
    }

    /// <summary>A controller of Devices.ini: its I/O counts, memory and allowed analog types.</summary>
    public class DeviceSettings
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public int AINumber { get; set; }
        public int AONumber { get; set; }
        public int DINumber { get; set; }
        public int DONumber { get; set; }
        public int E2Prom { get; set; }
        public int AvailableRAM { get; set; }
        public int PkFileMaxLength { get; set; }
        public List<string> AIAvailableTypeList { get; set; } = new List<string>();
        public List<string> AOAvailableTypeList { get; set; } = new List<string>();
    }
}
