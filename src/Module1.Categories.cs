/*
 * Converts category definitions into CCServerProxies.Content.Category trees and provides
 * pointer-level helpers for native strings, variants and vector headers. Categories come either
 * from an XML string or from schema objects. The XML path runs CategoryFromXmlString,
 * ParseCategoryXml, ParseCategoryParameters and ParseCategoryParameter, recursing down nested
 * CategoryParameter elements; the schema path runs BuildCategory and BuildCategoryParameter,
 * recursing down subcategories and parameters. The XML path tags display names with the current UI
 * culture through CreateDisplayName, while the schema path keeps the language given with each
 * name. The native helpers treat vectors as headers of 4-byte pointers (first, last and
 * capacity-end words at offsets 4, 8 and 12), treat iterators as a container word plus a position
 * word, and surface failures through ThrowHResult or ThrowIfComError.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;
using ATL;
using NativeStd;
using CCServerProxies.Content;
using schemaCategoryType = Connectivity.Content.SchemaObjects.Categories.CategoryType;
using schemaCatParamType = Connectivity.Content.SchemaObjects.Categories.CategoryParameterType;

internal partial class Module1
{
    /// <summary>
    /// Turns a failing HRESULT into an MFC exception: the value -2147024882, the one AssignBstr
    /// passes when an allocation comes back null, goes to AfxThrowMemoryException, and any other
    /// value goes to AfxThrowOleException.
    /// </summary>
    internal static void ThrowHResult(int num)
    {
        if (num == -2147024882)
        {
            Module1.AfxThrowMemoryException();
        }
        Module1.AfxThrowOleException(num);
    }

    /// <summary>
    /// Replaces the string pointer in thisRef with a fresh copy of src's string, allocated by byte
    /// length so the copy keeps the source's exact length rather than stopping at an embedded null.
    /// A null source yields a null result without error. The pointer thisRef held before is
    /// overwritten, so any string it owned must be released by the caller beforehand.
    /// </summary>
    internal unsafe static CComBSTR* AssignBstr(CComBSTR* thisRef, CComBSTR* src)
    {
        char* local;
        uint str = (uint)(*(int*)src);
        if (str == 0)
        {
            local = null;
        }
        else
        {
            local = Module1.SysAllocStringByteLen(*(sbyte**)src, Module1.SysStringByteLen((char*)str));
        }
        *((int*)thisRef) = (int)local;
        // Only a non-null source with a null result means the allocation failed; a null source
        // copied to null is the normal empty case.
        if ((*(int*)src != 0) && (*(int*)thisRef == 0))
        {
            Module1.ThrowHResult(-2147024882);
        }
        return thisRef;
    }

    /// <summary>
    /// Returns a newly allocated copy of the string, or null for a null string; the caller owns the
    /// copy and must release it with SysFreeString.
    /// </summary>
    internal unsafe static char* CloneBstr(CComBSTR* thisRef)
    {
        uint str = (uint)(*(int*)thisRef);
        if (str == 0)
        {
            return null;
        }
        return Module1.SysAllocStringByteLen(*(sbyte**)thisRef, Module1.SysStringByteLen((char*)str));
    }

    /// <summary>
    /// A string counts as empty only when its pointer is null; an allocated string of length zero
    /// returns false.
    /// </summary>
    internal unsafe static bool IsBstrEmpty(CComBSTR* thisRef)
    {
        return (*(int*)thisRef == 0);
    }

    /// <summary>
    /// VariantCopy clears its destination before copying, so the type word is set to 0 first to
    /// keep it from releasing whatever stale contents thisRef held.
    /// </summary>
    internal unsafe static CComVariant* AssignVariant(CComVariant* thisRef, CComVariant* varSrc)
    {
        *(((short*) thisRef)) = 0;
        int num = Module1.VariantCopy(checked((tagVARIANT*) thisRef), checked((tagVARIANT*) varSrc));
        // On failure the destination is marked with type code 10 and the failing HRESULT is stored
        // in its data field at offset 8 before the exception is raised, leaving it in a defined
        // state rather than half copied.
        if (num < 0)
        {
            *(((short*) thisRef)) = 10;
            *(((int*) (((int) thisRef) + 8))) = num;
            Module1.ThrowHResult(num);
        }
        return thisRef;
    }

    /// <summary>
    /// Copies pSrc into thisRef and returns VariantCopy's HRESULT without throwing. Unlike
    /// AssignVariant, the destination is not reset first, so it must already hold a valid variant
    /// that VariantCopy can clear.
    /// </summary>
    internal unsafe static int CopyVariant(CComVariant* thisRef, tagVARIANT* pSrc)
    {
        return Module1.VariantCopy(checked((tagVARIANT*) thisRef), pSrc);
    }

    /// <summary>
    /// Performs the same copy as CopyVariant, but a negative HRESULT marks the destination the way
    /// AssignVariant does and is then thrown through ThrowHResult instead of being returned.
    /// </summary>
    internal unsafe static void CopyVariantOrThrow(CComVariant* thisRef, tagVARIANT* pSrc)
    {
        int num = Module1.VariantCopy(checked((tagVARIANT*) thisRef), pSrc);
        if (num < 0)
        {
            *(((short*) thisRef)) = 10;
            *(((int*) (((int) thisRef) + 8))) = num;
            Module1.ThrowHResult(num);
        }
    }

    /// <summary>
    /// Copies the 64-bit span value as one long.
    /// </summary>
    internal unsafe static CFileTimeSpan* AssignTimeSpan(CFileTimeSpan* thisRef, CFileTimeSpan* span)
    {
        *(((long*) thisRef)) = *(((long*) span));
        return thisRef;
    }

    internal static int _AfxInitManaged()
    {
        return 0;
    }

    internal unsafe static CArchive* AssignArchive(CArchive* thisRef, CArchive* arSrc)
    {
        Module1.ctn((AtlValueBlock*) (((int) thisRef) + 20));
        return thisRef;
    }

    internal unsafe static CDumpContext* AssignDumpContext(CDumpContext* thisRef, CDumpContext* dcSrc)
    {
        return thisRef;
    }

    /// <summary>
    /// Any negative HRESULT, which is the COM failure range, goes to _com_issue_error; zero and
    /// positive success codes return normally.
    /// </summary>
    internal static void ThrowIfComError(int hr)
    {
        if (hr < 0)
        {
            Module1._com_issue_error(hr);
        }
    }

    /// <summary>
    /// Shares the string rather than copying it: thisRef takes src's data pointer, and the
    /// reference count at offset 8 of that data is raised atomically, so both objects hold the same
    /// data. A null data pointer is copied with no count change. The pointer thisRef held before is
    /// overwritten without a release.
    /// </summary>
    internal unsafe static _bstr_t* AssignComString(_bstr_t* thisRef, _bstr_t* s)
    {
        int num = *(((int*) s));
        *(((int*) thisRef)) = num;
        if (num != 0)
        {
            Module1.InterlockedIncrement((int*)(num + 8));
        }
        return thisRef;
    }

    /// <summary>
    /// Adds one reference to thisRef's shared data, if it has any.
    /// </summary>
    internal unsafe static void AddRefComString(_bstr_t* thisRef)
    {
        uint num = (uint)(*(int*)thisRef);
        if (num != 0)
        {
            Module1.InterlockedIncrement((int*)(num + 8));
        }
    }

    /// <summary>
    /// Raises the reference count at offset 8 of the data block and returns the count as read after
    /// the increment.
    /// </summary>
    internal unsafe static uint AddRefComStringData(_bstr_t.Data_t* thisRef)
    {
        int* refCount = (int*) (((int) thisRef) + 8);
        Module1.InterlockedIncrement(refCount);
        return (uint)(*refCount);
    }

    /// <summary>
    /// VariantInit first puts the destination in a known empty state, so VariantCopy, which clears
    /// its destination, does not act on uninitialized memory; a failing copy goes to
    /// _com_issue_error.
    /// </summary>
    internal unsafe static _variant_t* AssignComVariant(_variant_t* thisRef, _variant_t* varSrc)
    {
        Module1.VariantInit(checked((tagVARIANT*) thisRef));
        int errorCode = Module1.VariantCopy(checked((tagVARIANT*) thisRef), checked((tagVARIANT*) varSrc));
        if (errorCode < 0)
        {
            Module1._com_issue_error(errorCode);
        }
        return thisRef;
    }

    /// <summary>
    /// Entry point from native code: the null-terminated wide string is handed to ParseCategoryXml,
    /// which returns null when no Category element is found.
    /// </summary>
    internal unsafe static CCServerProxies.Content.Category CategoryFromXmlString(char* szCatXml)
    {
        return Module1.ParseCategoryXml(szCatXml);
    }

    //================================================================Create Category from CategoryType=============================================

    internal unsafe static CCServerProxies.Content.Category BuildCategory(schemaCategoryType schemaCat)
    {
        // Converts one schema category into a proxy Category and, by recursing through
        // BuildCategory, converts its whole subcategory tree. The schema InternalName string is
        // parsed with new Guid, so a missing or malformed value throws and aborts the whole
        // conversion.
        CCServerProxies.Content.Category procCat = new CCServerProxies.Content.Category();
        procCat.InternalName = new Guid(schemaCat.InternalName);
        if (schemaCat.DisplayName != null)
        {
            // The display-name array is sized from the schema array and filled in the same order,
            // one proxy Value per schema entry with its language and text carried over.
            CCServerProxies.Content.Value[] cxfDispVal = new CCServerProxies.Content.Value[schemaCat.DisplayName.Length];
            int intDispName = 0;
            foreach (var cxfDisplayName in schemaCat.DisplayName)
            {
                CCServerProxies.Content.Value cxfDispName = new CCServerProxies.Content.Value();
                cxfDispName.lang = cxfDisplayName.lang;
                cxfDispName.Value1 = cxfDisplayName.Value;
                cxfDispVal[intDispName] = cxfDispName;
                intDispName++;
            }
            procCat.DisplayName = cxfDispVal;
        }
        procCat.IsDomain = schemaCat.IsDomain;

        // Attributes are gathered in a fixed order: the special-authoring flag first, then the
        // schema Attributes, then AnyAttr entries. Repeated names are all kept.
        List<CCServerProxies.Content.CategoryAttribute> catAttrs = new List<CCServerProxies.Content.CategoryAttribute>();

        // The flag is written only when the schema marks it as specified; when written, the bool
        // becomes the lowercase text "true" or "false".
        if (schemaCat.SpecialAuthoringSpecified)
        {
            CCServerProxies.Content.CategoryAttribute sa = new CCServerProxies.Content.CategoryAttribute();
            sa.Name = "_SpectialAuthoring";
            sa.Value = schemaCat.SpecialAuthoring ? "true" : "false";
            catAttrs.Add(sa);
        }

        if (schemaCat.Attributes != null)
        {
            foreach (var attr in schemaCat.Attributes)
            {
                CCServerProxies.Content.CategoryAttribute cxfAttr = new CCServerProxies.Content.CategoryAttribute();
                cxfAttr.Name = attr.Name;
                cxfAttr.Value = attr.Value;
                catAttrs.Add(cxfAttr);
            }
        }

        if (schemaCat.AnyAttr != null)
        {
            foreach (var itr in schemaCat.AnyAttr)
            {
                CCServerProxies.Content.CategoryAttribute cxfAttr = new CCServerProxies.Content.CategoryAttribute();
                cxfAttr.Name = itr.Name;
                cxfAttr.Value = itr.Value;
                catAttrs.Add(cxfAttr);
            }
        }

        // The list is copied into fresh CategoryAttribute objects. When nothing was gathered,
        // Attributes keeps the value a new Category has rather than being set to an empty array.
        if (catAttrs.Count > 0)
        {
            CCServerProxies.Content.CategoryAttribute[] arrCatAttrs = new CCServerProxies.Content.CategoryAttribute[catAttrs.Count];
            int intProcAttr = 0;
            foreach (var catAttribute in catAttrs)
            {
                CCServerProxies.Content.CategoryAttribute cxfAttr = new CCServerProxies.Content.CategoryAttribute();
                cxfAttr.Name = catAttribute.Name;
                cxfAttr.Value = catAttribute.Value;
                arrCatAttrs[intProcAttr] = cxfAttr;
                intProcAttr++;
            }
            procCat.Attributes = arrCatAttrs;
        }

        // A present but empty schema parameter array still yields an empty array here, while
        // Subcategories below is set only when there is at least one child.
        if (schemaCat.CategoryParameter != null)
        {
            CCServerProxies.Content.CategoryParameter[] caterams = new CCServerProxies.Content.CategoryParameter[schemaCat.CategoryParameter.Length];
            int intCatParam = 0;
            foreach (schemaCatParamType catparam in schemaCat.CategoryParameter)
            {
                CCServerProxies.Content.CategoryParameter catparm = Module1.BuildCategoryParameter(catparam);
                caterams[intCatParam] = catparm;
                intCatParam++;
            }
            procCat.CategoryParameter = caterams;
        }

        // Recursion depth follows the schema nesting; each child is converted completely before
        // the next one starts.
        if (schemaCat.Category != null && schemaCat.Category.Length > 0)
        {
            CCServerProxies.Content.Category[] cats = new CCServerProxies.Content.Category[schemaCat.Category.Length];
            int intCat = 0;
            foreach (var cat in schemaCat.Category)
            {
                CCServerProxies.Content.Category cSchemaCat = Module1.BuildCategory(cat);
                cats[intCat] = cSchemaCat;
                intCat++;
            }
            procCat.Subcategories = cats;
        }

        return procCat;
    }

    //==================================Create Category Object from Category XML=====================================================     
    //Creates categories
    internal unsafe static CCServerProxies.Content.Category ParseCategoryXml(char* szCatXml)
    {
        // Builds a Category from category XML; the first Category element supplies the domain,
        // display name, attributes, optional icon and nested parameters. Malformed XML makes
        // LoadXml throw XmlException. The identity is freshly generated on each call, so parsing
        // the same XML twice gives two categories with different InternalName values.
        XmlDocument xd = new XmlDocument();
        
        CCServerProxies.Content.Category cxfCategory = new CCServerProxies.Content.Category();
        
        xd.LoadXml(new string(szCatXml));


        //Locate the main category node
        XmlNode catParamNode = xd.SelectSingleNode("//Category");
        // The // axis searches the whole document, so a Category nested inside other elements is
        // found too; when there are several, the first in document order wins. When none exists
        // the method returns null rather than an empty Category.
        if (catParamNode == null)
            return null;

        XmlAttributeCollection xAttrColl = catParamNode.Attributes;

        // StringDictionary stores its keys in lower case, so the names written later come out as
        // refname and specialauthoring. It enumerates in hash order, not in the order the XML
        // attributes appeared. Duplicate keys cannot occur here because XML forbids repeating an
        // attribute on one element.
        StringDictionary sdAttrs = new StringDictionary();

        foreach (XmlAttribute xattr in xAttrColl)
        {
            // Attribute names are matched case-sensitively, and any attribute not listed is
            // ignored. An InternalName attribute on the Category element has no effect, since the
            // identity comes from Guid.NewGuid below.
            switch (xattr.Name)
            {
                case "Domain":
                    cxfCategory.DomainName = xattr.Value;
                    break;
                // DisplayName is stored twice: as the plain string and as a one-entry localized
                // array tagged with the current UI culture.
                case "DisplayName":
                    cxfCategory.DisplayName1 = xattr.Value;
                    cxfCategory.DisplayName = CreateDisplayName(xattr.Value);
                    break;
                //Category attributes that map to Attributes element
                case "Mnemonic":
                    sdAttrs.Add("RefName", xattr.Value);
                    break;
                case "SpecialAuthoring":
                    sdAttrs.Add("SpecialAuthoring", xattr.Value);
                    break;
            }
        }

        //Create Cat. attributes 
        CCServerProxies.Content.CategoryAttribute[] catAttrs = new CCServerProxies.Content.CategoryAttribute[sdAttrs.Count];

        int intStra = 0;

        // The array was sized from sdAttrs.Count, so each entry fills exactly one slot. With
        // neither Mnemonic nor SpecialAuthoring present, Attributes becomes an empty array, not
        // null.
        foreach (DictionaryEntry et in sdAttrs)
        {
            CCServerProxies.Content.CategoryAttribute catAttr = new CCServerProxies.Content.CategoryAttribute();
            catAttr.Name = (string)et.Key;
            catAttr.Value = (string)et.Value;
            catAttrs[intStra] = catAttr;
            intStra += 1;
        }

        cxfCategory.Attributes = catAttrs;

        //Get the InternalName for the category - new GUID
        Guid catGuid = Guid.NewGuid();
        cxfCategory.InternalName = catGuid;

        cxfCategory.Revision = Guid.Empty;
        

        //Check for Icon file
        XmlNode catIconNode = catParamNode.SelectSingleNode("Icon/File");
        // Only an Icon element with a File child triggers loading. Its FullFileName attribute must
        // be present, because the indexer returns null for a missing attribute and the Value
        // access then throws. The file must also be a readable icon, or the Icon constructor
        // throws.
        if (catIconNode != null)
        {
            Icon iconFile = new Icon(catIconNode.Attributes["FullFileName"].Value.ToString());
            MemoryStream ms = new MemoryStream();
            // The stream and the icon are closed even if saving the icon fails.
            try
            {
                // The icon is written back out in icon format to memory and stored on the category
                // as a Base64 string, so the category carries the image itself rather than the
                // file path.
                iconFile.Save(ms);
                Byte[] imageBytes = ms.ToArray();
                string b64Img = imageBytes == null ? null : Convert.ToBase64String(imageBytes);
                cxfCategory.Icon = b64Img;
            }
            finally
            {
                ms.Close();
                iconFile.Dispose();
            }
        }


        //Now create the parameters
        cxfCategory.CategoryParameter = Module1.ParseCategoryParameters(catParamNode, null);

        // CategoryParameter is null, not an empty array, when the Category element has no direct
        // CategoryParameter children, because that is what ParseCategoryParameters returns.
        return cxfCategory;
    }

    //Create Category parameters from XML
    internal unsafe static CCServerProxies.Content.CategoryParameter[] ParseCategoryParameters(XmlNode catParamNode, CCServerProxies.Content.CategoryParameter parentParameter)
    {
        // The relative path matches only direct CategoryParameter children of the node; deeper
        // ones are reached when ParseCategoryParameter recurses. Returns null when there are none,
        // and otherwise an array in document order with one parsed parameter per child.
        XmlNodeList xnlCatParam = catParamNode.SelectNodes("CategoryParameter");

        if (xnlCatParam.Count == 0)
            return null;

        CCServerProxies.Content.CategoryParameter[] cps = new CCServerProxies.Content.CategoryParameter[xnlCatParam.Count];

        int intCps = 0;

        foreach (XmlNode catParam in xnlCatParam)
        {
            //Create CategoryParameter object
            cps[intCps] = Module1.ParseCategoryParameter(catParam, parentParameter);

            intCps += 1;
        }

        return cps;

    }

    //Create a Category parameter from XML
    internal unsafe static CCServerProxies.Content.CategoryParameter ParseCategoryParameter(XmlNode paramNode, CCServerProxies.Content.CategoryParameter parentParameter)
    {
        // Maps one CategoryParameter element's attributes onto a proxy parameter, then recurses
        // into its child elements. A malformed InternalName or UsesDefinition value throws
        // FormatException from new Guid. Attributes whose names are not tested below are ignored.
        CCServerProxies.Content.CategoryParameter cps = new CCServerProxies.Content.CategoryParameter();
        //Iterate through xml attributes
        XmlAttributeCollection xattrs = paramNode.Attributes;

        StringDictionary sdAttrs = new StringDictionary();

        // Each attribute is tested against every name, and names are compared case-sensitively.
        // The boolean attributes compare their value case-insensitively, so "True" or "TRUE" gives
        // true and anything else, including "yes", gives false.
        foreach (XmlAttribute xattr in xattrs)
        {
            if (xattr.Name == "InternalName")
            {
                Guid catGuid = new Guid(xattr.Value);
                cps.InternalName = catGuid;
            }

            if (xattr.Name == "DisplayName")
            {
                cps.DisplayName1 = xattr.Value;
                cps.DisplayName = CreateDisplayName(xattr.Value);
            }
            // ValueType sets UnitType on the parameter. The separate UnitType attribute goes into
            // the attribute list as _Units, which StringDictionary stores as _units.
            if (xattr.Name == "ValueType")
            {
                cps.UnitType = xattr.Value;
            }

            if (xattr.Name == "UsesDefinition")
            {
                Guid baseParamName = new Guid(xattr.Value);
                cps.BaseParamName = baseParamName;
            }

            if (xattr.Name == "Mnemonic")
            {
                sdAttrs.Add("RefName", xattr.Value);
            }
            if (xattr.Name == "AppliesToMember")
            {
                sdAttrs.Add("AppliesToMember", xattr.Value);
            }
            if (xattr.Name == "EncodeValues")
            {
                sdAttrs.Add("EncodeValues", xattr.Value);
            }
            if (xattr.Name == "ValueLocalized")
            {
                cps.isLocalizable = xattr.Value.ToLower() == "true" ? true : false;
            }
            if (xattr.Name == "Optional")
            {
                cps.isOptional = xattr.Value.ToLower() == "true" ? true : false;
            }
            if (xattr.Name == "DefinitionOnly")
            {
                cps.isDefOnly = xattr.Value.ToLower() == "true" ? true : false;
            }
            // The meaning is inverted: only IndexSearch="false" (in any case) sets NoIndex to
            // true. "true", "no" or any other text sets it to false, and without the attribute
            // NoIndex keeps its default.
            if (xattr.Name == "IndexSearch")
            {
                cps.NoIndex = xattr.Value.ToLower() == "false" ? true : false;
            }

            if (xattr.Name == "UnitType")
            {
                sdAttrs.Add("_Units", xattr.Value);
            }
        }

        int intAttrIx = 0;

        // As in ParseCategoryXml, the keys come out in lower case and in hash order. Attributes is
        // an empty array rather than null when none of the mapped attributes were present.
        CCServerProxies.Content.CategoryAttribute[] xattrsX = new CCServerProxies.Content.CategoryAttribute[sdAttrs.Count];
        {
            foreach (DictionaryEntry et in sdAttrs)
            {
                CCServerProxies.Content.CategoryAttribute xattr = new CCServerProxies.Content.CategoryAttribute();
                xattr.Name = (string)et.Key;
                xattr.Value = (string)et.Value;
                xattrsX[intAttrIx] = xattr;
                intAttrIx += 1;
            }
        }

        cps.Attributes = xattrsX;

        //If the node has children, parse the nested CategoryParameter nodes
        if (paramNode.HasChildNodes)
        {
            // HasChildNodes is also true for text or comment children; in that case the recursive
            // call finds no CategoryParameter elements and CategoryParameter1 is set to null.
            cps.CategoryParameter1 = Module1.ParseCategoryParameters(paramNode, cps);
        }

        return cps;
    }

    //Create the localized display name, in the current UI culture
    internal static CCServerProxies.Content.Value[] CreateDisplayName(string displayName)
    {
        // Wraps a plain name as a one-entry localized array whose language is the current UI
        // culture's name, such as en-US, so the tag depends on the culture of the thread doing the
        // parsing.
        CCServerProxies.Content.Value dispName = new CCServerProxies.Content.Value();
        dispName.lang = System.Globalization.CultureInfo.CurrentUICulture.Name;
        dispName.Value1 = displayName;
        return new CCServerProxies.Content.Value[] { dispName };
    }

    //Create a Category parameter from a schema parameter, as ParseCategoryParameter does from XML
    internal static CCServerProxies.Content.CategoryParameter BuildCategoryParameter(schemaCatParamType schemaParam)
    {
        // The identity and the base definition are parsed from strings with new Guid, so malformed
        // text throws. When UsesDefinition is null, BaseParamName keeps its default. Display names
        // keep the language given in the schema instead of taking the current UI culture.
        CCServerProxies.Content.CategoryParameter cps = new CCServerProxies.Content.CategoryParameter();
        cps.InternalName = new Guid(schemaParam.InternalName);
        if (schemaParam.DisplayName != null)
        {
            cps.DisplayName = schemaParam.DisplayName.Select(dispName => new CCServerProxies.Content.Value { lang = dispName.lang, Value1 = dispName.Value }).ToArray();
        }
        cps.UnitType = schemaParam.ValueType;
        if (schemaParam.UsesDefinition != null)
        {
            cps.BaseParamName = new Guid(schemaParam.UsesDefinition);
        }
        cps.isLocalizable = schemaParam.ValueLocalized;
        cps.isOptional = schemaParam.Optional;
        cps.isDefOnly = schemaParam.DefinitionOnly;
        // As in ParseCategoryParameter, NoIndex is the reverse of IndexSearch.
        cps.NoIndex = !schemaParam.IndexSearch;

        // Each row pairs an attribute name with its schema value, and rows whose value is null are
        // skipped. With Mnemonic and UnitType set and the other two null, the result is RefName
        // then _Units. Unlike the StringDictionary path, names keep their case and this fixed
        // order.
        string[,] attrValues = { { "RefName", schemaParam.Mnemonic }, { "AppliesToMember", schemaParam.AppliesToMember }, { "EncodeValues", schemaParam.EncodeValues }, { "_Units", schemaParam.UnitType } };
        List<CCServerProxies.Content.CategoryAttribute> catAttrs = new List<CCServerProxies.Content.CategoryAttribute>();
        for (int intAttrIx = 0; intAttrIx < attrValues.GetLength(0); intAttrIx++)
        {
            if (attrValues[intAttrIx, 1] != null)
            {
                catAttrs.Add(new CCServerProxies.Content.CategoryAttribute { Name = attrValues[intAttrIx, 0], Value = attrValues[intAttrIx, 1] });
            }
        }
        // As in ParseCategoryParameter, the array is always set, even when it is empty.
        cps.Attributes = catAttrs.ToArray();

        if (schemaParam.CategoryParameter != null)
        {
            // Nested parameters recurse through the same method. An empty schema array gives an
            // empty array, and a null one leaves CategoryParameter1 unset.
            cps.CategoryParameter1 = schemaParam.CategoryParameter.Select(BuildCategoryParameter).ToArray();
        }
        return cps;
    }

    /// <summary>
    /// Forgets the string without freeing it. Use only when ownership has moved elsewhere or the
    /// string was already released.
    /// </summary>
    internal unsafe static CComBSTR* ResetBstr(CComBSTR* thisRef)
    {
        *((int*) thisRef) = 0;
        return thisRef;
    }

    /// <summary>
    /// Exposes the address of the stored pointer, so native code can write a newly allocated string
    /// straight into thisRef as an out parameter.
    /// </summary>
    internal unsafe static char** ViewBstrAsPointerPtr(CComBSTR* thisRef)
    {
        return ((char**) thisRef);
    }

    /// <summary>
    /// Frees the string but leaves the stored pointer unchanged, so ResetBstr or a new assignment
    /// must follow before thisRef is used again.
    /// </summary>
    internal unsafe static void FreeBstr(CComBSTR* thisRef)
    {
        Module1.SysFreeString(*(char**)thisRef);
    }

    /// <summary>
    /// The message data is taken from offset 12 of the exception object and passed to ctw;
    /// GetRuntimeErrorMessage uses the same offset.
    /// </summary>
    internal unsafe static sbyte* GetLogicErrorMessage(logic_error* thisRef)
    {
        return Module1.ctw((ExceptionMessageData*)(((uint) thisRef) + 12));
    }

    internal unsafe static sbyte* GetRuntimeErrorMessage(runtime_error* thisRef)
    {
        return Module1.ctw((ExceptionMessageData*)(((uint) thisRef) + 12));
    }

    internal unsafe static IAtlStringMgr* GetStringManager()
    {
        return Module1.AfxGetStringManager();
    }

    internal unsafe static NativeOvSlot* AssignStringRef(NativeOvSlot* thisRef, NativeOvSlot* s)
    {
        return thisRef;
    }
    internal unsafe static NativeOzSlot* AssignStringRefAlt(NativeOzSlot* thisRef, NativeOzSlot* s)
    {
        return thisRef;
    }
    internal unsafe static NativePfSlot* AssignStringRefPair(NativePfSlot* thisRef, NativePfSlot* s)
    {
        return thisRef;
    }
    /// <summary>
    /// Returns the stored string pointer without copying; the string stays owned by thisRef.
    /// </summary>
    internal unsafe static char* GetBstrPointer(CComBSTR* thisRef)
    {
        return *(char**)thisRef;
    }
    internal unsafe static _Iterator_base* ResetIterator(_Iterator_base* thisRef)
    {
        *((int*) thisRef) = 0;
        return thisRef;
    }
    /// <summary>
    /// An empty vector has first, last and capacity-end (offsets 4, 8 and 12) all zero.
    /// GetVectorSize then reports 0, and the begin and end iterators coincide.
    /// </summary>
    internal unsafe static VectorHeader* InitVector(VectorHeader* thisRef)
    {
        *(((int*) (((int) thisRef) + 4))) = 0;
        *(((int*) (((int) thisRef) + 8))) = 0;
        *(((int*) (((int) thisRef) + 12))) = 0;
        return thisRef;
    }
    /// <summary>
    /// Frees the element block, if there is one, and returns the header to the empty state;
    /// ClearVector does the same.
    /// </summary>
    internal unsafe static void ReleaseVector(VectorHeader* thisRef)
    {
        uint str = (uint)(*(int*)(((int) thisRef) + 4));
        if (str != 0)
        {
            Module1.delete((void*)str);
        }
        *(((int*)(((int) thisRef) + 4))) = 0;
        *(((int*)(((int) thisRef) + 8))) = 0;
        *(((int*)(((int) thisRef) + 12))) = 0;
    }
    /// <summary>
    /// The container word is cleared first and written only after the range check. The finished
    /// iterator names thisRef as its container and points at the first element. A first pointer
    /// above last is reported through _invalid_parameter_noinfo.
    /// </summary>
    internal unsafe static VectorIterator* MakeBeginIterator(VectorHeader* thisRef, VectorIterator* s)
    {
        C4.Library** local = *(C4.Library***)(((int) thisRef) + 4);
        *(((int*)s)) = 0;
        if ((uint)local > (uint)(*(int*)(((int) thisRef) + 8)))
        {
            Module1._invalid_parameter_noinfo();
        }
        *(((int*)s)) = (int)thisRef;
        *(((int*) (((int) s) + 4))) = (int) local;
        return s;
    }
    /// <summary>
    /// Works like MakeBeginIterator but points at last, one past the final element, which is valid
    /// to compare against but not to dereference.
    /// </summary>
    internal unsafe static VectorIterator* MakeEndIterator(VectorHeader* thisRef, VectorIterator* s)
    {
        C4.Library** local = *(C4.Library***)(((int) thisRef) + 8);
        *(((int*)s)) = 0;
        if ((uint)(*(int*)(((int) thisRef) + 4)) > (uint) local)
        {
            Module1._invalid_parameter_noinfo();
        }
        *(((int*)s)) = (int)thisRef;
        *(((int*) (((int) s) + 4))) = (int) local;
        return s;
    }
    /// <summary>
    /// Elements are 4-byte pointers, so the size is the byte distance shifted right by 2; for first
    /// 0x1000 and last 0x100C that is 12 &gt;&gt; 2 = 3. A null first means an empty vector.
    /// </summary>
    internal unsafe static uint GetVectorSize(VectorHeader* thisRef)
    {
        uint str = (uint)(*(int*)(((int) thisRef) + 4));
        int local;
        if (str == 0)
        {
            local = 0;
        }
        else
        {
            local = (*(int*)(((int) thisRef) + 8) - ((int) str)) >> 2;
        }
        return (uint) local;
    }
    /// <summary>
    /// Both iterators must belong to the same non-null container, or _invalid_parameter_noinfo is
    /// called; only then are their position words compared.
    /// </summary>
    internal unsafe static bool IteratorsDiffer(VectorConstIterator* thisRef, VectorConstIterator* _Right)
    {
        uint str = (uint)(*(int*)thisRef);
        if ((str == 0) || (((int) str) != *(int*)_Right))
        {
            Module1._invalid_parameter_noinfo();
        }
        return (*(int*)(((int) thisRef) + 4) != *(int*)(((int) _Right) + 4));
    }

    /// <summary>
    /// Starts from an empty header, so any block it held must already be freed. Zero capacity
    /// leaves it empty and returns false. More than 1073741823 elements goes to bmz; that is the
    /// largest count whose byte size, count * 4, fits in 32 bits. For capacity 3 allocated at
    /// 0x5000, first and last become 0x5000 and capacity-end 0x500C.
    /// </summary>
    internal unsafe static bool ReserveVector(VectorHeader* thisRef, uint _Capacity)
    {
        *(((int*)(((int) thisRef) + 4))) = 0;
        *(((int*)(((int) thisRef) + 8))) = 0;
        *(((int*)(((int) thisRef) + 12))) = 0;
        if (_Capacity == 0)
        {
            return false;
        }
        if (1073741823 < _Capacity)
        {
            Module1.bmz();
        }
        C4.Library** ptr = Module1.bnb((NativeVhSlot*)thisRef, _Capacity);
        *(((int*)(((int) thisRef) + 4))) = (int) ptr;
        *(((int*) (((int) thisRef) + 8))) = (int) ptr;
        *(((int*) (((int) thisRef) + 12))) = (int)(_Capacity * 4) + (int) ptr;
        return true;
    }

    internal unsafe static void ClearVector(VectorHeader* thisRef)
    {
        uint num = (uint)(*(int*)(((int) thisRef) + 4));
        if (num != 0)
        {
            Module1.delete((void*)num);
        }
        *(((int*)(((int) thisRef) + 4))) = 0;
        *(((int*)(((int) thisRef) + 8))) = 0;
        *(((int*)(((int) thisRef) + 12))) = 0;
    }

    internal unsafe static VectorAllocatorRef* InitAllocatorRef(VectorAllocatorRef* thisRef, NativeVhSlot* _Al)
    {
        return thisRef;
    }

    internal unsafe static NativeVhSlot* GetAllocator(NativeVhSlot* thisRef)
    {
        return thisRef;
    }
    internal unsafe static NativeVhSlot* AssignAllocator(NativeVhSlot* thisRef, NativeVhSlot* s)
    {
        return thisRef;
    }
    internal unsafe static bool IteratorsEqual(VectorConstIterator* thisRef, VectorConstIterator* _Right)
    {
        uint str = (uint)(*(int*)thisRef);
        if ((str == 0) || (((int) str) != *(int*)_Right))
        {
            Module1._invalid_parameter_noinfo();
        }
        return (*(int*)(((int) thisRef) + 4) == *(int*)(((int) _Right) + 4));
    }

    /// <summary>
    /// Builds an iterator at _Ptr, which must lie between the container's first and last inclusive,
    /// so the end position is allowed. For first 0x1000 and last 0x100C, 0x100C is accepted and
    /// 0x1010 is not. A null container is also rejected.
    /// </summary>
    internal unsafe static VectorIterator* MakeIteratorAt(VectorIterator* thisRef, C4.Library** _Ptr, _Container_base* _Pvector)
    {
        *(((int*)thisRef)) = 0;
        if ((_Pvector == null) || ((uint)(*(int*)(((int) _Pvector) + 4)) > ((uint) _Ptr)) || (((uint) _Ptr) > (uint)(*(int*)(((int) _Pvector) + 8))))
        {
            Module1._invalid_parameter_noinfo();
        }
        *(((int*)thisRef)) = (int) _Pvector;
        *(((int*) (((int) thisRef) + 4))) = (int) _Ptr;
        return thisRef;
    }

    /// <summary>
    /// Returns the same limit that ReserveVector checks.
    /// </summary>
    internal unsafe static uint GetMaxVectorSize(VectorHeader* thisRef)
    {
        return 1073741823;
    }

    internal unsafe static void ClearRange(VectorHeader* thisRef, C4.Library** _First, C4.Library** _Last)
    {
    }

    /// <summary>
    /// Releases the whole block with delete from its start pointer.
    /// </summary>
    internal unsafe static void FreeBlock(NativeVhSlot* thisRef, C4.Library** _Ptr, uint count)
    {
        Module1.delete((void*)_Ptr);
    }

    /// <summary>
    /// Const form of MakeIteratorAt, with the same inclusive range check.
    /// </summary>
    internal unsafe static VectorConstIterator* MakeConstIteratorAt(VectorConstIterator* thisRef, C4.Library** _Ptr, _Container_base* _Pvector)
    {
        *(((int*)thisRef)) = 0;
        if ((_Pvector == null) || ((uint)(*(int*)(((int) _Pvector) + 4)) > ((uint) _Ptr)) || (((uint) _Ptr) > (uint)(*(int*)(((int) _Pvector) + 8))))
        {
            Module1._invalid_parameter_noinfo();
        }
        *(((int*)thisRef)) = (int) _Pvector;
        *(((int*) (((int) thisRef) + 4))) = (int) _Ptr;
        return thisRef;
    }

    internal unsafe static VectorIteratorBase* InitIteratorBase(VectorIteratorBase* thisRef)
    {
        *(((int*)thisRef)) = 0;
        return thisRef;
    }

    internal unsafe static uint GetMaxAllocCount(NativeVhSlot* thisRef)
    {
        return 1073741823;
    }

    internal unsafe static void DestroyRange(C4.Library** _First, C4.Library** _Last, NativeVhSlot* _Al)
    {
    }

    internal unsafe static _Scalar_ptr_iterator_tag MakeScalarIteratorTag(C4.Library*** first, C4.Library*** last)
    {
        _Scalar_ptr_iterator_tag local = new _Scalar_ptr_iterator_tag();
        return local;
    }

    internal unsafe static void DestroyRangeTagged(C4.Library** _First, C4.Library** _Last, NativeVhSlot* _Al, _Scalar_ptr_iterator_tag tag)
    {
    }

    /// <summary>
    /// The config object is read with the LibraryVector layout from its first byte, so its header
    /// words sit at offsets 4, 8 and 12 of the config itself.
    /// </summary>
    internal unsafe static LibraryVector* AsLibraryVector(C4.CLibraryConfig* thisRef)
    {
        return (LibraryVector*) thisRef;
    }

    /// <summary>
    /// A nonzero byte at offset 0x10 of the description means true.
    /// </summary>
    internal unsafe static bool HasLibraryFlag(C4.CLibraryDescription* thisRef)
    {
        return ((*((byte*) (((int) thisRef) + 0x10))) != 0);
    }

    /// <summary>
    /// Frees the array of description pointers, not the descriptions they point to, and empties the
    /// header.
    /// </summary>
    internal unsafe static void ClearLibraryList(LibraryVector* thisRef)
    {
        uint str = (uint)(*(int*)(((int) thisRef) + 4));
        if (str != 0)
        {
            Module1.delete((void*)str);
        }
        *(((int*)(((int) thisRef) + 4))) = 0;
        *(((int*)(((int) thisRef) + 8))) = 0;
        *(((int*)(((int) thisRef) + 12))) = 0;
    }

    /// <summary>
    /// Library-vector form of MakeBeginIterator, with the same layout and check but
    /// CLibraryDescription pointers as elements.
    /// </summary>
    internal unsafe static LibraryVectorIterator* BeginLibraryIterator(LibraryVector* thisRef, LibraryVectorIterator* s)
    {
        C4.CLibraryDescription** local = *(C4.CLibraryDescription***)(((int) thisRef) + 4);
        *(((int*)s)) = 0;
        if ((uint)local > (uint)(*(int*)(((int) thisRef) + 8)))
        {
            Module1._invalid_parameter_noinfo();
        }
        *(((int*)s)) = (int)thisRef;
        *(((int*) (((int) s) + 4))) = (int) local;
        return s;
    }
    internal unsafe static LibraryVectorIterator* EndLibraryIterator(LibraryVector* thisRef, LibraryVectorIterator* s)
    {
        C4.CLibraryDescription** local = *(C4.CLibraryDescription***)(((int) thisRef) + 8);
        *(((int*)s)) = 0;
        if ((uint)(*(int*)(((int) thisRef) + 4)) > (uint) local)
        {
            Module1._invalid_parameter_noinfo();
        }
        *(((int*)s)) = (int)thisRef;
        *(((int*) (((int) s) + 4))) = (int) local;
        return s;
    }

    /// <summary>
    /// Uses the same arithmetic as GetVectorSize: eight bytes between first and last means two
    /// descriptions.
    /// </summary>
    internal unsafe static uint GetLibraryCount(LibraryVector* thisRef)
    {
        uint str = (uint)(*(int*)(((int) thisRef) + 4));
        int local;
        if (str == 0)
        {
            local = 0;
        }
        else
        {
            local = (*(int*)(((int) thisRef) + 8) - ((int) str)) >> 2;
        }
        return (uint) local;
    }

    /// <summary>
    /// With both words zero the iterator has no container and no position, so comparing it calls
    /// _invalid_parameter_noinfo.
    /// </summary>
    internal unsafe static LibraryVectorIterator* InitLibraryIterator(LibraryVectorIterator* thisRef)
    {
        *(((int*)thisRef)) = 0;
        *(((int*)(((int) thisRef) + 4))) = 0;
        return thisRef;
    }
    internal unsafe static bool LibraryIteratorsDiffer(LibraryVectorIterator* thisRef, LibraryVectorIterator* _Right)
    {
        uint str = (uint)(*(int*)thisRef);
        if ((str == 0) || (((int) str) != *(int*)_Right))
        {
            Module1._invalid_parameter_noinfo();
        }
        return (*(int*)(((int) thisRef) + 4) != *(int*)(((int) _Right) + 4));
    }

    internal unsafe static LibraryVectorTag* InitLibraryVectorTag(LibraryVectorTag* thisRef)
    {
        *(((int*)thisRef)) = 0;
        return thisRef;
    }

    /// <summary>
    /// Follows the same contract as ReserveVector, with bqr for an over-large count and bqt for the
    /// allocation.
    /// </summary>
    internal unsafe static bool ReserveLibraries(LibraryVector* thisRef, uint _Capacity)
    {
        *(((int*)(((int) thisRef) + 4))) = 0;
        *(((int*)(((int) thisRef) + 8))) = 0;
        *(((int*)(((int) thisRef) + 12))) = 0;
        if (_Capacity == 0)
        {
            return false;
        }
        if (1073741823 < _Capacity)
        {
            Module1.bqr();
        }
        C4.CLibraryDescription** ptr = Module1.bqt((NativeYrSlot*)thisRef, _Capacity);
        *(((int*)(((int) thisRef) + 4))) = (int) ptr;
        *(((int*) (((int) thisRef) + 8))) = (int) ptr;
        *(((int*) (((int) thisRef) + 12))) = (int)(_Capacity * 4) + (int) ptr;
        return true;
    }

    /// <summary>
    /// Does the same as ClearLibraryList.
    /// </summary>
    internal unsafe static void ReleaseLibraries(LibraryVector* thisRef)
    {
        uint num = (uint)(*(int*)(((int) thisRef) + 4));
        if (num != 0)
        {
            Module1.delete((void*)num);
        }
        *(((int*)(((int) thisRef) + 4))) = 0;
        *(((int*)(((int) thisRef) + 8))) = 0;
        *(((int*)(((int) thisRef) + 12))) = 0;
    }

    internal unsafe static LibraryAllocatorRef* MakeLibraryAllocatorRef(LibraryAllocatorRef* thisRef, NativeYrSlot* _Al)
    {
        return thisRef;
    }

    internal unsafe static NativeYrSlot* AssignLibraryAllocator(NativeYrSlot* thisRef, NativeYrSlot* s)
    {
        return thisRef;
    }

    /// <summary>
    /// Uses the same inclusive range check as MakeIteratorAt.
    /// </summary>
    internal unsafe static LibraryVectorIterator* MakeLibraryIteratorAt(LibraryVectorIterator* thisRef, C4.CLibraryDescription** _Ptr, _Container_base* _Pvector)
    {
        *(((int*)thisRef)) = 0;
        if ((_Pvector == null) || ((uint)(*(int*)(((int) _Pvector) + 4)) > ((uint) _Ptr)) || (((uint) _Ptr) > (uint)(*(int*)(((int) _Pvector) + 8))))
        {
            Module1._invalid_parameter_noinfo();
        }
        *(((int*)thisRef)) = (int) _Pvector;
        *(((int*) (((int) thisRef) + 4))) = (int) _Ptr;
        return thisRef;
    }
    internal unsafe static bool LibraryIteratorsEqual(LibraryVectorIterator* thisRef, LibraryVectorIterator* _Right)
    {
        uint str = (uint)(*(int*)thisRef);
        if ((str == 0) || (((int) str) != *(int*)_Right))
        {
            Module1._invalid_parameter_noinfo();
        }
        return (*(int*)(((int) thisRef) + 4) == *(int*)(((int) _Right) + 4));
    }

    internal unsafe static uint GetMaxLibraryCount(LibraryVector* thisRef)
    {
        return 1073741823;
    }

    internal unsafe static void ClearLibraryRange(LibraryVector* thisRef, C4.CLibraryDescription** _First, C4.CLibraryDescription** _Last)
    {
    }

    internal unsafe static void FreeLibraryBlock(NativeYrSlot* thisRef, C4.CLibraryDescription** _Ptr, uint count)
    {
        Module1.delete((void*)_Ptr);
    }

    internal unsafe static uint GetMaxLibraryAllocCount(NativeYrSlot* thisRef)
    {
        return 1073741823;
    }

    internal unsafe static void DestroyLibraryRange(C4.CLibraryDescription** _First, C4.CLibraryDescription** _Last, NativeYrSlot* _Al)
    {
    }

    internal unsafe static _Scalar_ptr_iterator_tag MakeLibraryScalarTag(C4.CLibraryDescription*** first, C4.CLibraryDescription*** last)
    {
        _Scalar_ptr_iterator_tag local = new _Scalar_ptr_iterator_tag();
        return local;
    }

    internal unsafe static void DestroyLibraryRangeTagged(C4.CLibraryDescription** _First, C4.CLibraryDescription** _Last, NativeYrSlot* _Al, _Scalar_ptr_iterator_tag tag)
    {
    }

    /// <summary>
    /// Returns the position word at offset 4, which is the current element pointer.
    /// </summary>
    internal unsafe static C4.CLibraryDescription** GetLibraryIteratorPointer(LibraryVectorIterator* _It)
    {
        return (*((C4.CLibraryDescription***) (((int) _It) + 4)));
    }

    internal unsafe static _Scalar_ptr_iterator_tag MakeLibraryScalarTagFromIterator(LibraryVectorIterator* iterator, C4.CLibraryDescription*** pointer)
    {
        _Scalar_ptr_iterator_tag local = new _Scalar_ptr_iterator_tag();
        return local;
    }

    /// <summary>
    /// Copies the pointers in [_First, _Last) to _Dest and returns the end of the written range.
    /// For _First 0x2000 and _Last 0x2010 that is 4 elements or 16 bytes, returning _Dest + 16.
    /// memmove_s tolerates overlapping ranges, and an empty range copies nothing.
    /// </summary>
    internal unsafe static C4.CLibraryDescription** CopyLibraryRange(C4.CLibraryDescription** _First, C4.CLibraryDescription** _Last, C4.CLibraryDescription** _Dest, NativeYrSlot* allocator, _Scalar_ptr_iterator_tag iteratorTag, _Range_checked_iterator_tag checkedTag)
    {
        uint idx = (uint)((((int)_Last) - ((int)_First)) >> 2);
        int Size = (int)idx * 4;
        C4.CLibraryDescription** end = (C4.CLibraryDescription**)(((int)_Dest) + Size);
        if (idx > 0)
        {
            Module1.memmove_s((void*)_Dest, (uint)Size, (void*)_First, (uint)Size);
        }
        return end;
    }

    internal unsafe static C4.CLibraryDescription** GetLibraryIteratorPointerTagged(LibraryVectorIterator* _It, _Different_checked_iterator_base_type_tag tag)
    {
        return (*((C4.CLibraryDescription***) (((int) _It) + 4)));
    }

    internal unsafe static C4.CLibraryDescription** GetLibraryPointer(LibraryVectorIterator* thisRef)
    {
        return (*((C4.CLibraryDescription***) (((int) thisRef) + 4)));
    }

    /// <summary>
    /// Allocates nothing; construction happens at the caller's address, which is returned
    /// unchanged.
    /// </summary>
    internal unsafe static void* PlacementNew(uint size, void* _Where)
    {
        return _Where;
    }

    internal unsafe static void delete(void* _Where, void* place)
    {
    }
}
