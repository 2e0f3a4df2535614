#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace NormeTra.UaBase
{
    /// <summary>
    /// A table of references.
    /// </summary>
    public class ReferenceTable
    {
        #region Public Methods
        /// <summary>
        /// Clears and initializes the contents of the table.
        /// </summary>
        /// <param name="references">The initial set of references stored in the table.</param>
        public void Initialize(IList<ReferenceNode> references)
        {
            // All four tables are dropped together. Add recreates each one lazily, so a null field
            // is the empty state rather than an error.
            m_forwardReferences = null;
            m_inverseReferences = null;
            m_references = null;
            m_targets = null;

            if (references != null)
            {
                foreach (ReferenceNode reference in references)
                {
                    // Passing false means a repeated entry in the input is skipped rather than
                    // aborting the whole load.
                    Add(reference.ReferenceTypeId, reference.IsInverse, reference.TargetId, false);
                }
            }
        }

        /// <summary>
        /// Removes all references.
        /// </summary>
        public void Clear()
        {
            // Null fields mean empty. Every reader checks for null before use, so there is nothing
            // to dispose.
            m_forwardReferences = null;
            m_inverseReferences = null;
            m_references = null;
            m_targets = null;
        }

        /// <summary>
        /// Finds all of the references.
        /// </summary>
        /// <returns>The list of all ReferenceNode objects</returns>
        public List<ReferenceNode> FindAll()
        {
            // A fresh list is returned, so callers may change it without affecting the table. An
            // empty table gives an empty list, never null.
            List<ReferenceNode> matches = new List<ReferenceNode>();

            if (m_references != null)
            {
                foreach (var reference in this.m_references)
                {
                    matches.Add(reference);
                }
            }

            return matches;
        }

        /// <summary>
        /// Finds the references with the matching type and direction.
        /// </summary>
        /// <param name="referenceTypeId">The reference type id. If null, all references are searched.</param>
        /// <param name="isInverse">if set to <c>true</c> if the reference points from the target to the source.</param>
        /// <param name="includeSubtypes">if set to <c>true</c> if subtypes of the reference type should be included in the search.</param>
        /// <param name="typeTree">The "is of type" implementation. Can be null if subtypes are not included.</param>
        /// <returns>The list of matching references.</returns>
        public List<ReferenceNode> Find(
            NodeId referenceTypeId,
            bool isInverse,
            bool includeSubtypes,
            ITypeTable typeTree)
        {
            // create list for matching references.
            List<ReferenceNode> matches = new List<ReferenceNode>();

            // A null type means "any type". Widening to the root References type with subtypes on
            // matches every reference, provided typeTree is given.
            if (NodeId.IsNull(referenceTypeId))
            {
                // Setting includeSubtypes here overrides the caller's value for the null-type
                // case.
                referenceTypeId = ReferenceTypeIds.References;
                includeSubtypes = true;
            }

            // get dictionary used to store references.
            var typeToReferences = (isInverse)?m_inverseReferences:m_forwardReferences;

            // check if nothing to do.
            if (typeToReferences != null)
            {
                // no subtypes - just look up the target.
                if (!includeSubtypes || typeTree == null)
                {
                    Dictionary<ExpandedNodeId, List<LinkedListNode<ReferenceNode>>> targetToReferences = null;
                    
                    // Without subtype expansion only the exact type key is consulted.
                    if (typeToReferences.TryGetValue(referenceTypeId, out targetToReferences))
                    {
                        // all matches are stored under a single key in the dictionary.
                        foreach (KeyValuePair<ExpandedNodeId, List<LinkedListNode<ReferenceNode>>> entry in targetToReferences)
                        {
                            foreach (LinkedListNode<ReferenceNode> link in entry.Value)
                            {
                                if (link.Value.IsInverse != isInverse || link.Value.ReferenceTypeId != referenceTypeId) continue;
                                matches.Add(link.Value);
                            }
                        }
                    }
                }

                // need to check subtypes.
                else
                {
                    // Every stored reference type is tested against the requested one, so cost
                    // grows with the number of distinct types in this direction.
                    foreach (KeyValuePair<NodeId, Dictionary<ExpandedNodeId, List<LinkedListNode<ReferenceNode>>>> entry in typeToReferences)
                    {
                        // skip types that are not subtypes.
                        if (!typeTree.IsTypeOf(entry.Key, referenceTypeId))
                        {
                            continue;
                        }

                        // add matches to results.
                        foreach (KeyValuePair<ExpandedNodeId, List<LinkedListNode<ReferenceNode>>> link in entry.Value)
                        {
                            foreach (LinkedListNode<ReferenceNode> reference in link.Value)
                            {
                                // Compares the stored type against the dictionary key, because the
                                // shared list also holds links of other types to the same target.
                                if (reference.Value.ReferenceTypeId == entry.Key && reference.Value.IsInverse == isInverse)
                                {
                                    matches.Add(reference.Value);
                                    // Only the first link of the matching type is taken for each
                                    // target. Duplicates are refused by Add, so at most one exists
                                    // per type, direction and target.
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // An empty result, not null, is returned when nothing matches or the direction has no
            // entries.
            return matches;
        }
        
        /// <summary>
        /// Checks if a matching reference exists.
        /// </summary>
        /// <param name="referenceTypeId">The reference type id. Cannot be null or empty.</param>
        /// <param name="isInverse">if set to <c>true</c> if the reference points from the target to the source.</param>
        /// <param name="targetId">The target id. Cannot be null.</param>
        /// <returns>
        /// 	<c>true</c> if a match is found; <c>false</c> otherwise.
        /// </returns>
        public bool ReferenceExists(NodeId referenceTypeId, bool isInverse, ExpandedNodeId targetId)
        {
            // cannot have null reference type.
            if (NodeId.IsNull(referenceTypeId))
            {
                // Unlike Add and Remove, a null argument here is answered with false rather than
                // an exception.
                return false;
            }

            // cannot have null target.
            if (NodeId.IsNull(targetId))
            {
                return false;
            }

            // collect list of targets with matching references.
            List<LinkedListNode<ReferenceNode>> references = null;

            // The lookup starts from the target because the per-target list is short, and is then
            // filtered by direction and type.
            if (m_targets != null && m_targets.TryGetValue(targetId, out references))
            {
                for (int ii = 0; ii < references.Count; ii++)
                {
                    ReferenceNode reference = references[ii].Value;

                    // Direction is checked first since it is the cheaper comparison.
                    if (reference.IsInverse != isInverse) continue;
                    // The type must match exactly here. Subtypes are not treated as a match by
                    // this check.
                    if (reference.ReferenceTypeId != referenceTypeId) continue;

                    return true;
                }
            }

            // no matches.
            return false;
        }

        /// <summary>
        /// Adds the specified reference.
        /// </summary>
        /// <param name="referenceTypeId">The reference type id. Cannot be null or empty.</param>
        /// <param name="isInverse">if set to <c>true</c> if the reference points from the target to the source.</param>
        /// <param name="targetId">The target id. Cannot be null.</param>
        /// <param name="checkForDuplicates">if set to <c>true</c> an exception will be thrown if a duplicate is found. Otherwise the add request is ignored.</param>
        /// <returns>True if the reference was added.</returns>
        public bool Add(NodeId referenceTypeId, bool isInverse, ExpandedNodeId targetId, bool checkForDuplicates)
        {
            // cannot have null reference type.
            if (NodeId.IsNull(referenceTypeId))
            {
                throw new ArgumentNullException("referenceTypeId");
            }

            // cannot have null target.
            if (NodeId.IsNull(targetId))
            {
                throw new ArgumentNullException("targetId");
            }

            // collect list of targets with matching references.
            List<LinkedListNode<ReferenceNode>> references = null;
            
            // A reference counts as a duplicate only when target, direction and type all match.
            // The same target with another type or direction is a distinct reference.
            if (m_targets != null && m_targets.TryGetValue(targetId, out references))
            {
                for (int ii = 0; ii < references.Count; ii++)
                {
                    ReferenceNode reference = references[ii].Value;

                    if (reference.IsInverse != isInverse) continue;
                    if (reference.ReferenceTypeId != referenceTypeId) continue;

                    // do not need to double check - already exists.
                    if (checkForDuplicates)
                    {
                        throw new ArgumentException("A reference with the same target already exists.", "targetId");
                    }

                    // A duplicate is reported as not added instead of throwing when
                    // checkForDuplicates is false. Initialize relies on this to pass over repeated
                    // entries in its input.
                    return false;
                }
            }

            // create list for references matching target.
            if (references == null)
            {
                references = new List<LinkedListNode<ReferenceNode>>();

                // create a dictionary to hold the targets.
                if (m_targets == null)
                {
                    m_targets = new Dictionary<ExpandedNodeId, List<LinkedListNode<ReferenceNode>>>();
                }

                // The list is registered before the reference is created. It stays empty only
                // until the link is added below, since nothing between can fail.
                m_targets.Add(targetId, references);
            }

            // create the reference.
            ReferenceNode newReference = new ReferenceNode();

            newReference.ReferenceTypeId = referenceTypeId;
            newReference.IsInverse = isInverse;
            newReference.TargetId = targetId;

            // save reference in double linked list.
            if (m_references == null)
            {
                m_references = new LinkedList<ReferenceNode>();
            }

            // The returned node, not the ReferenceNode, is what the lookup lists keep. Remove uses
            // it to unlink the entry from m_references directly.
            LinkedListNode<ReferenceNode> link = m_references.AddLast(newReference);

            // keep link so it can be removed.
            references.Add(link);

            // update lookup table.
            // setup a dictionary to allow the references to be looked up by ReferenceType.
            if (isInverse)
            {
                if (m_inverseReferences == null)
                {
                    m_inverseReferences = new Dictionary<NodeId, Dictionary<ExpandedNodeId, List<LinkedListNode<ReferenceNode>>>>();
                }
            }
            else
            {
                if (m_forwardReferences == null)
                {
                    m_forwardReferences = new Dictionary<NodeId, Dictionary<ExpandedNodeId, List<LinkedListNode<ReferenceNode>>>>();
                }
            }

            // The direction's dictionary is guaranteed non-null here by the creation step just
            // above.
            var typeToReferences = (isInverse) ? m_inverseReferences : m_forwardReferences;

            // find targets for type.
            Dictionary<ExpandedNodeId, List<LinkedListNode<ReferenceNode>>> targetToReferences = null;

            if (!typeToReferences.TryGetValue(referenceTypeId, out targetToReferences))
            {
                targetToReferences = new Dictionary<ExpandedNodeId, List<LinkedListNode<ReferenceNode>>>();

                // save mapping.
                typeToReferences.Add(referenceTypeId, targetToReferences);
            }

            // add target mapping.
            if (!targetToReferences.ContainsKey(targetId))
            {
                // Stores the same list object held in m_targets, not a copy. A second reference
                // type to this target reuses that list, so the key only needs adding once per
                // type.
                targetToReferences.Add(targetId, references);
            }

            // Reaching here means the reference is now present in m_references, m_targets and the
            // direction's type table.
            return true;
        }

        /// <summary>
        /// Removes the specified reference.
        /// </summary>
        /// <param name="referenceTypeId">The reference type id. Cannot be null or empty.</param>
        /// <param name="isInverse">if set to <c>true</c> if the reference points from the target to the source.</param>
        /// <param name="targetId">The target id. Cannot be null.</param>
        /// <returns>True if a reference was removed.</returns>
        /// <exception cref="System.ArgumentNullException"></exception>
        public bool Remove(NodeId referenceTypeId, bool isInverse, ExpandedNodeId targetId)
        {
            // cannot have null reference type.
            if (NodeId.IsNull(referenceTypeId))
            {
                throw new ArgumentNullException("referenceTypeId");
            }

            // cannot have null target.
            if (NodeId.IsNull(targetId))
            {
                throw new ArgumentNullException("targetId");
            }
           
            LinkedListNode<ReferenceNode> reference = null;
            
            if (m_targets != null)
            {
                // collect list of targets with matching references.
                List<LinkedListNode<ReferenceNode>> references = null;

                if (m_targets.TryGetValue(targetId, out references))
                {
                    for (int ii = 0; ii < references.Count; ii++)
                    {
                        ReferenceNode value = references[ii].Value;

                        // Only the first match is removed. Duplicates are never stored, so at most
                        // one exists.
                        if (value.IsInverse != isInverse) continue;
                        if (value.ReferenceTypeId != referenceTypeId) continue;

                        // The node is kept before RemoveAt so it can still be unlinked from
                        // m_references afterwards.
                        reference = references[ii];
                        references.RemoveAt(ii);
                        break;
                    }

                    // An emptied target list is dropped so that m_targets never holds targets with
                    // no references.
                    if (references.Count == 0)
                    {
                        m_targets.Remove(targetId);
                    }
                }
            }

            // not found.
            if (reference == null)
            {
                // Nothing is changed in the lookup tables when no matching reference was found.
                return false;
            }

            // remove the reference from the list.
            reference.List.Remove(reference);

            // update lookup table.
            var typeToReferences = (isInverse) ? m_inverseReferences : m_forwardReferences;

            if (typeToReferences != null)
            {
                Dictionary<ExpandedNodeId, List<LinkedListNode<ReferenceNode>>> targetToReferences = null;

                // The per-type dictionary is pruned when its last target goes, so Find never meets
                // empty type entries.
                if (typeToReferences.TryGetValue(referenceTypeId, out targetToReferences))
                {
                    if (targetToReferences.Remove(targetId))
                    {
                        if (targetToReferences.Count == 0)
                        {
                            typeToReferences.Remove(referenceTypeId);
                        }
                    }
                }
            }

            // The reference has now been unlinked from m_references and its target list. Empty
            // containers have been pruned.
            return true;
        }
        #endregion
                
        #region Private Fields
        /// <summary>
        /// Holds every reference in insertion order. FindAll returns them in this order, and the
        /// stored list nodes let Remove unlink one without a scan.
        /// </summary>
        private LinkedList<ReferenceNode> m_references;
        /// <summary>
        /// Maps a target to the list nodes for every link to it, across all types and directions.
        /// The same list instance is also stored as the value in the per-type dictionaries, so
        /// adding to it through one path is visible through the other.
        /// </summary>
        private Dictionary<ExpandedNodeId,List<LinkedListNode<ReferenceNode>>> m_targets;
        /// <summary>
        /// Forward and inverse links are kept apart so a lookup by direction only walks entries of
        /// that direction. Each holds reference type, then target, then the link list.
        /// </summary>
        private Dictionary<NodeId,Dictionary<ExpandedNodeId,List<LinkedListNode<ReferenceNode>>>> m_forwardReferences;
        private Dictionary<NodeId,Dictionary<ExpandedNodeId,List<LinkedListNode<ReferenceNode>>>> m_inverseReferences;
        #endregion
    }
}
