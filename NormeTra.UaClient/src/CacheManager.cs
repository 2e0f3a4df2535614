using System;
using System.Collections.Generic;
using NormeTra.UaBase;


namespace NormeTra.UaClient
{
/// <summary>
/// A possibly cached representation of server variable values.
///
/// <para>This object implements the ITypeTable interface providing access to the DataType, ReferenceType
/// and ObjectType hierarchies for a server instance.</para>
///
/// <para>It also fetches any values for the server than can only have a single value (e.g. browse names for
/// Reference, *Type and *EncodingType NodeIds).</para>
///
/// <para>This object can also be used to translate 'relative paths' to NodeIds and fetch cached NodeIds.</para>
/// </summary>
public class CacheManager : NormeTra.UaBase.ITypeTable
{
  #region CacheItem Class

  /// <summary>
  /// An internal class representing a cached node.
  /// </summary>
  private class CacheItem
  {
    /// <summary>
    /// The nodeId.
    /// </summary>
    public NodeId NodeId;

    /// <summary>
    /// The attribute values stored in the cache;
    /// </summary>
    public Dictionary<uint, Variant> AttributeValues { get; set; }

    /// <summary>
    /// The browse path.
    /// </summary>
    public Dictionary<string, NodeId> BrowsePaths { get; set; }

    /// <summary>
    /// The browse name.
    /// </summary>
    public QualifiedName BrowseName;

    /// <summary>
    /// A textual represenation of the node.
    /// </summary>
    public string DisplayText;

    /// <summary>
    /// Whether the node represents a type.
    /// </summary>
    public bool IsType;

    /// <summary>
    /// The parent type of the node.
    /// </summary>
    public CacheItem Parent; // cache SuperType/DataTypeId
  }

  #endregion

  #region Private Methods
  /// <summary>
  /// Resolves enum text from an EnumStrings or EnumValues property node, reading and caching the
  /// array on the first miss. Returns null when the read fails, the value is neither array, or no
  /// entry matches enumValue.
  /// </summary>
  private string GetEnumerationText(NodeId propertyId, int enumValue)
  {
    EnumValueType[] enumValues = null;

    // The cache lookup and the later store take the lock separately, so the server read runs
    // without holding it. Two threads can then read the same property, and the later store wins
    // with equal content.
    lock (m_lock)
    {
      if (m_enumeratedValues != null)
      {
        if (m_enumeratedValues.TryGetValue(propertyId, out enumValues))
        {
          for (int ii = 0; ii < enumValues.Length; ii++)
          {
            // Entries with a null DisplayName are skipped rather than returned, so the search
            // continues to later duplicates of the same value.
            if (enumValues[ii].Value == enumValue && enumValues[ii].DisplayName != null)
            {
              return enumValues[ii].DisplayName.Text;
            }
          }
        }
      }
    }

    ReadValueIdCollection nodesToRead = new ReadValueIdCollection();

    ReadValueId nodeToRead = new ReadValueId();
    nodeToRead.NodeId = propertyId;
    nodeToRead.AttributeId = Attributes.Value;
    nodesToRead.Add(nodeToRead);

    List<DataValue> results = null;

    try
    {
      results = m_session.Read(
          nodesToRead,
          0,
          TimestampsToReturn.Neither,
          DefaultRequestSettings);
    }
    catch (Exception)
    {
      // Any exception from the read turns into "no text"; the caller then falls back to its
      // default text.
      return null;
    }

    // check for enumerated strings.
    LocalizedText[] enumStrings = results[0].GetValue<LocalizedText[]>(null);

    // An EnumStrings array is indexed by position, so it is converted into EnumValueType entries
    // whose Value is the index. For example, ["Off","On"] gives Off=0 and On=1, and both shapes
    // are then cached and searched the same way.
    if (enumStrings != null)
    {
      enumValues = new EnumValueType[enumStrings.Length];

      for (int ii = 0; ii < enumStrings.Length; ii++)
      {
        enumValues[ii] = new EnumValueType();
        enumValues[ii].DisplayName = enumStrings[ii];
        enumValues[ii].Value = ii;
      }
    }

    // check for enum values.
    else
    {
      enumValues = results[0].GetValue<EnumValueType[]>(null);
    }

    // cache enumeration values.
    if (enumValues != null)
    {
      lock (m_lock)
      {
        if (m_enumeratedValues == null)
        {
          m_enumeratedValues = new Dictionary<NodeId, EnumValueType[]>();
        }

        // The array is cached even when enumValue is not in it, so later lookups for other values
        // of the same property avoid another read.
        m_enumeratedValues[propertyId] = enumValues;

        for (int ii = 0; ii < enumValues.Length; ii++)
        {
          if (enumValues[ii].Value == enumValue && enumValues[ii].DisplayName != null)
          {
            return enumValues[ii].DisplayName.Text;
          }
        }
      }
    }

    return null;
  }


  /// <summary>
  /// Translates the relative path from a node.
  /// </summary>
  private NodeId Translate(CacheItem item, params QualifiedName[] browsePath)
  {
    if (item == null) throw new ArgumentNullException("item");
    // An empty path names the start node itself and needs no server call.
    if (browsePath == null || browsePath.Length == 0) return item.NodeId;

    NodeId result = null;

    // check for a cached browse path.
    string absoluteName = AbsoluteName.ToString(browsePath);

    // Paths are cached per start item, keyed by the joined absolute name, so the same relative
    // path from different roots never collides.
    lock (m_lock)
    {
      if (item.BrowsePaths != null)
      {
        if (item.BrowsePaths.TryGetValue(absoluteName, out result))
        {
          return result;
        }
      }
    }

    // translate the browse path.
    result = Translate(item.NodeId, browsePath);

    // cache the browse path.
    lock (m_lock)
    {
      if (item.BrowsePaths == null)
      {
        item.BrowsePaths = new Dictionary<string, NodeId>();
      }

      // A failed translation stores null as well, so repeated lookups of a missing path return
      // null from the cache without asking the server again.
      item.BrowsePaths[absoluteName] = result;
    }

    // return path.
    return result;
  }

  /// <summary>
  /// Translates the relative path from a node.
  /// </summary>
  private NodeId Translate(NodeId rootId, params QualifiedName[] browsePath)
  {
    if (browsePath == null || browsePath.Length == 0)
    {
      return rootId;
    }

    List<BrowsePath> pathsToTranslate = new List<BrowsePath>();

    BrowsePath pathToTranslate = new BrowsePath();
    pathToTranslate.StartingNode = rootId;
    pathsToTranslate.Add(pathToTranslate);

    for (int ii = 0; ii < browsePath.Length; ii++)
    {
      RelativePathElement element = new RelativePathElement();

      // Each element follows hierarchical references forward, subtypes included, so the path
      // matches by browse name along any child-type relation.
      element.ReferenceTypeId = ReferenceTypeIds.HierarchicalReferences;
      element.IsInverse = false;
      element.IncludeSubtypes = true;
      element.TargetName = browsePath[ii];

      pathToTranslate.RelativePath.Elements.Add(element);
    }

    List<BrowsePathResult> results = null;

    try
    {
      results = m_session.TranslateBrowsePath(pathsToTranslate, DefaultRequestSettings);
    }
    catch (Exception)
    {
      return null;
    }

    // check for error.
    if (StatusCode.IsBad(results[0].StatusCode) || results[0].Targets.Count == 0)
    {
      return null;
    }

    // check that it was not a partial path.
    if (results[0].Targets[0].RemainingPathIndex < Int32.MaxValue || results[0].Targets[0].TargetId.IsAbsolute)
    {
      return null;
    }

    // return the first target.
    return (NodeId)results[0].Targets[0].TargetId;
  }

  /// <summary>
  /// Returns the cached item for the node reached by following browsePath from rootId, or null when
  /// the path cannot be translated or the target cannot be read.
  /// </summary>
  private CacheItem FindTarget(NodeId rootId, params QualifiedName[] browsePath)
  {
    CacheItem rootItem = Find(rootId);

    // check if no translation required.
    if (browsePath == null || browsePath.Length == 0)
    {
      return rootItem;
    }

    // get target NodeId.
    NodeId targetId = Translate(rootItem, browsePath);

    if (targetId == null)
    {
      return null;
    }

    return Find(targetId);
  }

  /// <summary>
  /// Finds a node with the specified id.
  /// </summary>
  private CacheItem Find(NodeId nodeId)
  {
    CacheItem item = null;

    // The cache check and the insert take the lock separately, so concurrent misses on one node
    // may each read it; the last inserted item replaces the others.
    lock (m_lock)
    {
      if (m_cache.TryGetValue(nodeId, out item))
      {
        return item;
      }
    }

    // fetch attributes.
    ReadValueIdCollection nodesToRead = new ReadValueIdCollection();

    // Reads every attribute id from NodeId through AccessLevelEx in one request; attributes the
    // node class lacks come back Bad and are skipped below.
    for (uint ii = Attributes.NodeId; ii <= Attributes.AccessLevelEx; ii++)
    {
      ReadValueId nodeToRead = new ReadValueId();

      nodeToRead.NodeId = nodeId;
      nodeToRead.AttributeId = ii;

      nodesToRead.Add(nodeToRead);
    }

    List<DataValue> results = null;

    try
    {
      results = m_session.Read(
          nodesToRead,
          0,
          TimestampsToReturn.Neither,
          DefaultRequestSettings);
    }
    catch (Exception)
    {
      // A failed read is not cached, so the next call for this node tries the server again.
      return null;
    }

    item = new CacheItem();
    item.NodeId = nodeId;
    item.AttributeValues = new Dictionary<uint, Variant>();

    for (int ii = 0; ii < nodesToRead.Count; ii++)
    {
      if (!StatusCode.IsGood(results[ii].StatusCode))
      {
        continue;
      }

      item.AttributeValues[nodesToRead[ii].AttributeId] = results[ii].WrappedValue;
    }

    // set browse name.
    Variant value;
    if (item.AttributeValues.TryGetValue(Attributes.BrowseName, out value))
    {
      item.BrowseName = value.GetValue<QualifiedName>(QualifiedName.Null);
    }

    // set display text.
    if (!item.AttributeValues.TryGetValue(Attributes.DisplayName, out value))
    {
      if (QualifiedName.IsNull(item.BrowseName))
      {
        value = new Variant(nodeId, TypeInfo.Scalars.NodeId);
      }
    }
    item.DisplayText = value.ToString();

    // set type id.
    Variant nodeClass;

    if (item.AttributeValues.TryGetValue(Attributes.NodeClass, out nodeClass))
    {
      NodeClass nc = (NodeClass)nodeClass.GetValue<int>(0);

      switch (nc)
      {
        case NodeClass.ReferenceType:
        case NodeClass.ObjectType:
        case NodeClass.VariableType:
        case NodeClass.DataType:
          // Only these four node classes count as types; IsKnown, FindSuperType and IsTypeOf rely
          // on this flag.
          item.IsType = true;
          break;
      }
    }

    lock (m_lock)
    {
      // Items stay cached until Clear is called; later server changes to the node are not seen.
      m_cache[nodeId] = item;
    }

    return item;
  }

  /// <summary>
  /// Finds a node with the specified reference type and direction.
  /// </summary>
  private CacheItem Find(NodeId nodeId, NodeId referenceTypeId, bool isInverse)
  {
    // get references.
    BrowseContext context = new BrowseContext();

    context.BrowseDirection = (isInverse)?BrowseDirection.Inverse:BrowseDirection.Forward;
    context.ReferenceTypeId = referenceTypeId;
    context.IncludeSubtypes = true;
    context.NodeClassMask = 0;
    // ResultMask 0 asks only for target NodeIds, which is all that is used here.
    context.ResultMask = 0;

    byte[] continuationPoint = null;

    List<ReferenceDescription> references = null;

    try
    {
      references = m_session.Browse(nodeId, context, DefaultRequestSettings, out continuationPoint);
    }
    catch (Exception)
    {
      return null;
    }

    // check for error.
    foreach (ReferenceDescription reference in references)
    {
      // Targets on other servers cannot be read through this session, so they are skipped and the
      // next reference is tried.
      if (reference.NodeId == null || reference.NodeId.IsAbsolute)
      {
        continue;
      }

      return Find((NodeId)reference.NodeId);
    }

    return null;
  }

  /// <summary>
  /// Finds the children of a node for the specifed reference type / direction.
  /// </summary>
  private List<CacheItem> FindChildren(NodeId nodeId, NodeId referenceTypeId, bool isInverse)
  {
    // get references.
    BrowseContext context = new BrowseContext();

    context.BrowseDirection = (isInverse) ? BrowseDirection.Inverse : BrowseDirection.Forward;
    context.ReferenceTypeId = referenceTypeId;
    context.IncludeSubtypes = true;
    context.NodeClassMask = 0;
    context.ResultMask = 0;

    byte[] continuationPoint = null;

    List<ReferenceDescription> references = null;

    try
    {
      references = m_session.Browse(nodeId, context, DefaultRequestSettings, out continuationPoint);
    }
    catch (Exception)
    {
      return null;
    }

    // check for error.
    List<CacheItem> children = new List<CacheItem>();

    foreach (ReferenceDescription reference in references)
    {
      if (reference.NodeId == null || reference.NodeId.IsAbsolute)
      {
        continue;
      }

      CacheItem child = Find((NodeId)reference.NodeId);

      if (child != null)
      {
        children.Add(child);
      }
    }

    return children;
  }

  /// <summary>
  /// Builds a map of all reference types.
  /// </summary>
  private void FindReferenceTypes(
      Dictionary<QualifiedName, CacheItem> referenceTypeNames,
      NodeId parentId)
  {
    // Walks HasSubtype recursively from parentId, collecting every reference type below it by
    // browse name. A name shared by two types keeps the one visited last.
    List<CacheItem> references = FindChildren(parentId, ReferenceTypeIds.HasSubtype, false);

    if (references == null || references.Count == 0)
    {
      return;
    }

    foreach (CacheItem reference in references)
    {
      referenceTypeNames[reference.BrowseName] = reference;
      FindReferenceTypes(referenceTypeNames, reference.NodeId);
    }
  }
  #endregion

  #region Private Members
  private Session m_session;
  Dictionary<NodeId, CacheItem> m_cache;
  Dictionary<QualifiedName, CacheItem> m_referenceTypeNames;

  Dictionary<NodeId, List<NodeId>> m_availableEncodings;
  Dictionary<NodeId, EnumValueType[]> m_enumeratedValues;

  private object m_lock = new object();
  #endregion

  #region Public Methods

  /// <summary>
  /// Initializes the object
  /// </summary>
  public CacheManager(Session session)
  {
    m_session = session;
    m_cache = new Dictionary<NodeId, CacheItem>();

    DefaultRequestSettings = new RequestSettings();
    DefaultRequestSettings.DiagnosticsMasks = DiagnosticsMasks.None;
    // A 5000 ms operation timeout applies to every server call the cache makes unless
    // DefaultRequestSettings is replaced.
    DefaultRequestSettings.OperationTimeout = 5000;
    DefaultRequestSettings.RequestId = 0;
    DefaultRequestSettings.MaxOperationsPerRequest = 0;
  }
  #endregion

  #region Public Properties

  /// <summary>
  /// The default settings to use when invoking service requests.
  /// </summary>
  public RequestSettings DefaultRequestSettings { get; set; }
  #endregion

  #region Public Methods

  /// <summary>
  /// Returns the display text for the node.
  /// </summary>
  /// <param name="nodeId">The node id.</param>
  /// <returns>
  /// The display text.
  /// </returns>
  public string GetDisplayText(ExpandedNodeId nodeId)
  {
    if (NodeId.IsNull(nodeId))
    {
      return String.Empty;
    }

    // A NodeId on another server cannot be read here, so its string form is returned instead.
    if (nodeId.IsAbsolute)
    {
      return nodeId.ToString();
    }

    return GetDisplayText((NodeId)nodeId);
  }

  /// <summary>
  /// Returns the display text for the node.
  /// </summary>
  /// <param name="nodeId">The node id.</param>
  /// <returns>
  /// The display text.
  /// </returns>
  public string GetDisplayText(NodeId nodeId)
  {
    if (NodeId.IsNull(nodeId))
    {
      return String.Empty;
    }

    CacheItem item = Find(nodeId);

    if (item == null)
    {
      return nodeId.ToString();
    }

    return item.DisplayText;
  }

  /// <summary>
  /// Gets the display text for the node specified by a relative path.
  /// </summary>
  /// <param name="rootId">The root nodeId.</param>
  /// <param name="browsePath">The browse path as an absolute name.</param>
  public NodeId GetDisplayText(NodeId rootId, string browsePath)
  {
    // empty path specifies the root.
    return GetNodeId(rootId, AbsoluteName.ToQualifiedNames(browsePath));
  }

  /// <summary>
  /// Gets the display text for the node specified by a relative path.
  /// </summary>
  /// <param name="rootId">The root nodeId.</param>
  /// <param name="browsePath">The browse path.</param>
  public NodeId GetNodeId(NodeId rootId, params QualifiedName[] browsePath)
  {
    if (NodeId.IsNull(rootId)) return null;

    CacheItem item = FindTarget(rootId, browsePath);

    if (item == null)
    {
      return null;
    }

    return item.NodeId;
  }

  /// <summary>
  /// Returns the value of an enumerated value.
  /// </summary>
  /// <param name="nodeId">The node id of the enumeration type.</param>
  /// <param name="value">The value.</param>
  /// <returns>
  /// The text associated with the enumeration value or null if no text defined.
  /// </returns>
  public string GetEnumerationText(NodeId nodeId, DataValue value)
  {
    if (NodeId.IsNull(nodeId)) return null;

    if (StatusCode.IsBad(value.StatusCode))
    {
      return value.ToString();
    }

    // A non-integer value becomes -1, which looks up the text for -1 and otherwise falls back to
    // the value's own string.
    return GetEnumerationText(nodeId, value.GetValue<int>(-1), value.ToString());
  }

  /// <summary>
  /// Returns the value of an enumerated value.
  /// </summary>
  /// <param name="nodeId">The node id of the enumeration type.</param>
  /// <param name="value">The value.</param>
  /// <returns>
  /// The text associated with the enumeration value or null if no text defined.
  /// </returns>
  public string GetEnumerationText(NodeId nodeId, Variant value)
  {
    if (NodeId.IsNull(nodeId)) return null;

    return GetEnumerationText(nodeId, value.GetValue<int>(-1), value.ToString());
  }

  /// <summary>
  /// Returns the value of an enumerated value.
  /// </summary>
  /// <param name="nodeId">The node id of the enumeration type.</param>
  /// <param name="enumValue">The value.</param>
  /// <returns>
  /// The text associated with the enumeration value or null if no text defined.
  /// </returns>
  public string GetEnumerationText(NodeId nodeId, int enumValue, string defaultText)
  {
    // Looks for EnumStrings and then EnumValues first on the node itself, then on its DataType.
    // When both properties are absent it returns defaultText, but null if the node cannot be read
    // or has no DataType attribute.
    if (NodeId.IsNull(nodeId)) return null;

    CacheItem item = Find(nodeId);

    if (item == null)
    {
      return null;
    }

    // check for enumerated strings.
    NodeId propertyId = Translate(item,
        (QualifiedName)"EnumStrings");

    if (propertyId != null)
    {
      string displayName = GetEnumerationText(propertyId, enumValue);

      if (displayName == null)
      {
        return defaultText;
      }

      return displayName;
    }

    // check for enum values.
    propertyId = Translate(item,
        (QualifiedName)"EnumValues");

    if (propertyId != null)
    {
      string displayName = GetEnumerationText(propertyId, enumValue);

      if (displayName == null)
      {
        return defaultText;
      }

      return displayName;
    }

    Variant dataTypeId;

    // A node without a DataType attribute, such as an object, returns null rather than
    // defaultText.
    if (!item.AttributeValues.TryGetValue(Attributes.DataType, out dataTypeId))
    {
      return null;
    }

    NodeId referenceTypeId = dataTypeId.GetValue<NodeId>(null);

    // cannot resolve - not defined.
    if (NodeId.IsNull(referenceTypeId))
    {
      return defaultText;
    }

    // get data type definition.
    item = Find(referenceTypeId);

    if (item == null)
    {
      return defaultText;
    }

    // check for enumerated strings.
    propertyId = Translate(item,
        (QualifiedName)"EnumStrings");

    if (propertyId != null)
    {
      string displayName = GetEnumerationText(propertyId, enumValue);

      if (displayName == null)
      {
        return defaultText;
      }

      return displayName;
    }

    // check for enum values.
    propertyId = Translate(item,
        (QualifiedName)"EnumValues");

    if (propertyId != null)
    {
      string displayName = GetEnumerationText(propertyId, enumValue);

      if (displayName == null)
      {
        return defaultText;
      }

      return displayName;
    }

    // DataType is not enumerated.
    return defaultText;
  }

  /// <summary>
  /// Returns the NodeIds of the available data encodings for a datatype.
  /// </summary>
  /// <param name="nodeId">The node id of the data type definition..</param>
  /// <returns>
  /// A list of relative NodeIds that represent the available encodings or null is no encodings are supported.
  /// </returns>
  public List<NodeId> GetAvailableDataEncodings(NodeId nodeId)
  {
    if (NodeId.IsNull(nodeId)) return null;

    CacheItem item = Find(nodeId);

    if (item == null)
    {
      return null;
    }

    Variant nodeClass;

    if (!item.AttributeValues.TryGetValue(Attributes.NodeClass, out nodeClass))
    {
      return null;
    }

    // find root id (the data type) of encodings to return.
    NodeId rootId = null;

    // nodeId is a variable.
    if (nodeClass.GetValue<int>(0) == (int)NodeClass.Variable)
    {
      Variant parentId;

      if (!item.AttributeValues.TryGetValue(Attributes.DataType, out parentId))
      {
        return null;
      }

      rootId = parentId.GetValue<NodeId>(null);
    }

    // nodeId is a type.
    else if (nodeClass.GetValue<int>(0) == (int)NodeClass.DataType)
    {
      rootId = item.NodeId;
    }

    // not a valid nodeId.
    else
    {
      return null;
    }

    if (NodeId.IsNull(rootId))
    {
      return null;
    }

    List<NodeId> encodings = null;

    lock (m_lock)
    {
      if (m_availableEncodings != null)
      {
        if (m_availableEncodings.TryGetValue(rootId, out encodings))
        {
          return encodings;
        }
      }
    }

    // find all encodings.
    BrowseContext context = new BrowseContext();

    context.ReferenceTypeId = ReferenceTypeIds.HasEncoding;
    context.BrowseDirection = BrowseDirection.Forward;
    context.IncludeSubtypes = true;
    context.NodeClassMask = 0;
    context.ResultMask = 0;

    byte[] continuationPoint = null;

    // Unlike the private Find helpers, exceptions from this browse are not caught and reach the
    // caller.
    List<ReferenceDescription> references = m_session.Browse(
        rootId,
        context,
        DefaultRequestSettings,
        out continuationPoint);

    encodings = new List<NodeId>();

    foreach (ReferenceDescription reference in references)
    {
      if (reference.NodeId.IsAbsolute)
      {
        continue;
      }

      encodings.Add((NodeId)reference.NodeId);
    }

    // add to cache .

    lock (m_lock)
    {
      if (m_availableEncodings == null)
      {
        m_availableEncodings = new Dictionary<NodeId, List<NodeId>>();
      }

      // An empty list is cached too, so a type without encodings is not browsed again.
      m_availableEncodings[rootId] = encodings;
    }

    return encodings;
  }


  /// <summary>
  /// Returns the value of a node attribute.
  /// </summary>
  /// <param name="nodeId">The node id.</param>
  /// <param name="attributeId">The attribute id.</param>
  /// <param name="defaultValue">The default value.</param>
  /// <returns>
  /// The attribute value or null is the value is unknown.
  /// </returns>
  public T GetAttribute<T>(NodeId nodeId, uint attributeId, T defaultValue)
  {
    if (NodeId.IsNull(nodeId))
    {
      return defaultValue;
    }

    CacheItem item = Find(nodeId);

    if (item == null)
    {
      return defaultValue;
    }

    Variant value;

    if (item.AttributeValues.TryGetValue(attributeId, out value))
    {
      return value.GetValue<T>(defaultValue);
    }

    return defaultValue;
  }
  #endregion

  #region Public Methods

  /// <summary>
  /// Reset the object - deletes all cached information.
  /// </summary>
  public void Clear()
  {
    lock (m_lock)
    {
      m_cache.Clear();

      if (m_availableEncodings != null)
      {
        m_availableEncodings.Clear();
      }

      if (m_enumeratedValues != null)
      {
        m_enumeratedValues.Clear();
      }

      if (m_referenceTypeNames != null)
      {
        m_referenceTypeNames.Clear();
      }
    }
  }

  /// <summary>
  /// Clears information about the specified node from the cache.
  /// </summary>
  /// <param name="nodeId">The node id.</param>
  /// <exception cref="System.ArgumentNullException">Thrown if a parameter is null.</exception>
  public void Clear(NodeId nodeId)
  {
    // Only the entry for this node is removed. Cached browse paths on other items that lead to it,
    // and Parent links that point at its item, are kept.
    if (NodeId.IsNull(nodeId)) throw new ArgumentNullException("nodeId");

    lock (m_lock)
    {
      if (m_availableEncodings != null)
      {
        m_availableEncodings.Remove(nodeId);
      }

      if (m_enumeratedValues != null)
      {
        m_enumeratedValues.Remove(nodeId);
      }

      if (m_referenceTypeNames != null)
      {
        CacheItem item = null;

        // Must run before m_cache.Remove below, since the item is needed to find its browse name
        // key.
        if (m_cache.TryGetValue(nodeId, out item) && item != null && item.IsType)
        {
          m_referenceTypeNames.Remove(item.BrowseName);
        }
      }

      m_cache.Remove(nodeId);
    }
  }
  #endregion

  #region ITypeTable Members

  /// <summary>
  /// Determines wther a type is known for this context.
  /// </summary>
  /// <param name="typeId">The type id.</param>
  /// <returns><c>true</c> if the type is known; otherwise, <c>false</c>.</returns>
  public bool IsKnown(ExpandedNodeId typeId)
  {
    if (typeId == null || typeId.IsAbsolute)
    {
      return false;
    }

    return IsKnown((NodeId)typeId);
  }

  /// <summary>
  /// Determines wther a type is known for this context.
  /// </summary>
  /// <param name="typeId">The type id.</param>
  /// <returns><c>true</c> if the type is known; otherwise, <c>false</c>.</returns>
  public bool IsKnown(NodeId typeId)
  {
    CacheItem type = Find(typeId);

    if (type == null)
    {
      return false;
    }

    return type.IsType;
  }

  /// <summary>
  /// Finds the super type of the specified type.
  /// </summary>
  /// <param name="typeId">The type id.</param>
  /// <returns>The super type id - null if the type is unknown.</returns>
  public NodeId FindSuperType(ExpandedNodeId typeId)
  {
    if (typeId == null || typeId.IsAbsolute)
    {
      return null;
    }

    return FindSuperType((NodeId)typeId);
  }

  /// <summary>
  /// Finds the super type of the specified type.
  /// </summary>
  /// <param name="typeId">The type id.</param>
  /// <returns>The super type id - null if the type is unknown.</returns>
  public NodeId FindSuperType(NodeId typeId)
  {
    CacheItem type = Find(typeId);

    if (type == null || !type.IsType)
    {
      return null;
    }

    if (type.Parent == null)
    {
      // The inverse HasSubtype target is the super type. It is stored in Parent so later calls and
      // IsTypeOf skip the browse.
      CacheItem parent = Find(typeId, ReferenceTypeIds.HasSubtype, true);

      if (parent == null)
      {
        return null;
      }

      type.Parent = parent;
    }

    return type.Parent.NodeId;
  }

  /// <summary>
  /// Checks if one type is a subtype of another type.
  /// </summary>
  /// <param name="subTypeId">The sub type id.</param>
  /// <param name="superTypeId">The super type id.</param>
  /// <returns>
  ///   <c>true</c> if the subType is same or derived from superType; otherwise, <c>false</c>.
  /// </returns>
  public bool IsTypeOf(ExpandedNodeId subTypeId, ExpandedNodeId superTypeId)
  {
    if (subTypeId == null || subTypeId.IsAbsolute)
    {
      return false;
    }

    if (superTypeId == null || superTypeId.IsAbsolute)
    {
      return false;
    }

    return IsTypeOf((NodeId)subTypeId, (NodeId)superTypeId);
  }

  /// <summary>
  /// Checks if one type is a subtype of another type.
  /// </summary>
  /// <param name="subTypeId">The sub type id.</param>
  /// <param name="superTypeId">The super type id.</param>
  /// <returns>
  ///   <c>true</c> if the subType is same or derived from superType; otherwise, <c>false</c>.
  /// </returns>
  public bool IsTypeOf(NodeId subTypeId, NodeId superTypeId)
  {
    CacheItem type = Find(subTypeId);

    if (type == null || !type.IsType)
    {
      return false;
    }

    // Walks up the Parent chain, browsing and caching each missing link, until superTypeId is
    // reached or a type has no super type. A type equal to superTypeId counts as its own subtype.
    while (type.NodeId != superTypeId)
    {
      if (type.Parent != null)
      {
        type = type.Parent;
        continue;
      }

      CacheItem parent = Find(type.NodeId, ReferenceTypeIds.HasSubtype, true);

      if (parent == null)
      {
        return false;
      }

      type.Parent = parent;
      type = parent;
    }

    return true;
  }

  /// <summary>
  /// Finds the name of the reference type.
  /// </summary>
  /// <param name="referenceTypeId">The reference type id.</param>
  /// <returns>The reference type name - QualifiedName.Null if the reference type is unknown.</returns>
  public QualifiedName FindReferenceTypeName(NodeId referenceTypeId)
  {
    CacheItem referenceType = Find(referenceTypeId);

    if (referenceType == null || !referenceType.IsType)
    {
      return QualifiedName.Null;
    }

    return referenceType.BrowseName;
  }

  /// <summary>
  /// Finds the id of the reference type.
  /// </summary>
  /// <param name="referenceTypeName">Name of the reference type.</param>
  /// <returns>The reference type id - null if the reference type is unknown.</returns>
  public NodeId FindReferenceType(QualifiedName referenceTypeName)
  {
    // The map is built outside the lock because it takes many server calls. Concurrent first
    // callers may each build one; only the first stored is kept.
    Dictionary<QualifiedName, CacheItem> referenceTypeNames = m_referenceTypeNames;

    // find reference type names.
    if (referenceTypeNames == null)
    {
      referenceTypeNames = new Dictionary<QualifiedName, CacheItem>();
      // Starts from the References root, so every reference type in the server's HasSubtype tree
      // is found except the References root itself.
      FindReferenceTypes(referenceTypeNames, ReferenceTypeIds.References);
    }

    // check for cached list.
    lock (m_lock)
    {
      //  save cache.
      if (m_referenceTypeNames == null)
      {
        m_referenceTypeNames = referenceTypeNames;
      }

      CacheItem referenceType = null;

      if (!m_referenceTypeNames.TryGetValue(referenceTypeName, out referenceType))
      {
        return null;
      }

      return referenceType.NodeId;
    }
  }

  /// <summary>
  /// Finds the data type for an encoding.
  /// </summary>
  /// <remarks>
  /// Pre-loads the types associated with an encoding. If the encoding is
  /// not known then null is return false.
  /// </remarks>
  /// <param name="encodingId">The encoding id.</param>
  /// <returns>
  /// The Data Type Id - null or NodeId.Null if the encoding is unknown or not associated with a type.
  /// </returns>
  public NodeId FindDataTypeId(ExpandedNodeId encodingId)
  {
    if (encodingId == null || encodingId.IsAbsolute)
    {
      return null;
    }

    return FindDataTypeId((NodeId)encodingId);
  }

  /// <summary>
  /// Finds the data type for an encoding.
  /// </summary>
  /// <remarks>
  /// Pre-loads the types associated with an encoding. If the encoding is
  /// not known then null is return false.
  /// </remarks>
  /// <param name="encodingId">The encoding id.</param>
  /// <returns>
  /// The Data Type Id - null or NodeId.Null if the encoding is unknown or not associated with a type.
  /// </returns>
  public NodeId FindDataTypeId(NodeId encodingId)
  {
    CacheItem encoding = Find(encodingId);

    if (encoding == null)
    {
      return null;
    }

    if (encoding.Parent == null)
    {
      // The inverse HasEncoding target is the data type that owns this encoding; it is cached in
      // Parent.
      CacheItem type = Find(encodingId, ReferenceTypeIds.HasEncoding, true);

      if (type == null)
      {
        return null;
      }

      encoding.Parent = type;
    }

    return encoding.Parent.NodeId;
  }
  #endregion
}
}
