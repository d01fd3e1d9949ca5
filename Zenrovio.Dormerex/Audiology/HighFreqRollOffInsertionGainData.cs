/*
 * XmlSerializer mapping for a document whose root element HighFreqRollOffInsertionGainData holds
 * repeated HighFrequencyRollOffSlope elements. Each slope carries InsertionGainSlope and
 * StartFrequency attributes plus zero or more AppliesToFittingFormula children whose text is a
 * formula name. All values stay strings, with no parsing or validation here.
 */
using System.Xml.Serialization;

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public class HighFreqRollOffInsertionGainData {

    private HighFrequencyRollOffSlope[] _highFrequencyRollOffSlopes;

    /// <summary>
    /// With XmlElement and no XmlArray wrapper, each slope element sits directly under the root
    /// instead of inside a container element.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("HighFrequencyRollOffSlope", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public HighFrequencyRollOffSlope[] HighFrequencyRollOffSlopes {
        get {
            return this._highFrequencyRollOffSlopes;
        }
        set {
            this._highFrequencyRollOffSlopes = value;
        }
    }
}

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class HighFrequencyRollOffSlope {

    private AppliesToFittingFormula[] _appliesToFittingFormula;

    private string _insertionGainSlope;

    private string _startFrequency;

    /// <summary>
    /// IsNullable=true makes a null array entry serialize as an element marked xsi:nil="true"
    /// rather than being omitted.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("AppliesToFittingFormula", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
    public AppliesToFittingFormula[] AppliesToFittingFormula {
        get {
            return this._appliesToFittingFormula;
        }
        set {
            this._appliesToFittingFormula = value;
        }
    }

    /// <summary>
    /// Kept as raw attribute text, so callers must parse the slope and start frequency themselves
    /// before using them as numbers.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string InsertionGainSlope {
        get {
            return this._insertionGainSlope;
        }
        set {
            this._insertionGainSlope = value;
        }
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string StartFrequency {
        get {
            return this._startFrequency;
        }
        set {
            this._startFrequency = value;
        }
    }
}

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class AppliesToFittingFormula {

    private string _fittingFormula;

    /// <summary>
    /// XmlText binds the element's inner text, so
    /// &lt;AppliesToFittingFormula&gt;X&lt;/AppliesToFittingFormula&gt; yields FittingFormula =
    /// "X".
    /// </summary>
    [System.Xml.Serialization.XmlTextAttribute()]
    public string FittingFormula {
        get {
            return this._fittingFormula;
        }
        set {
            this._fittingFormula = value;
        }
    }
}
