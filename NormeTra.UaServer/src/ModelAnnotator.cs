using System.Collections.Generic;

namespace NormeTra.UaServer
{
	/// <summary>
	/// A class to configure annotations for instance declarations of a model.
	/// </summary>
	internal struct InstanceAnnotation
	{
		#region Constructor
		/// <summary>
		/// Copies identity fields from the attribute and leaves both modes null, meaning no
		/// override until an annotator sets one.
		/// </summary>
		public InstanceAnnotation(NormeTra.UaBase.UaInstanceDeclarationAttribute instanceAttribute)
		{
			BrowseName = instanceAttribute.BrowseName;
			NamespaceUri = instanceAttribute.NamespaceUri;
			AttributeId = instanceAttribute.AttributeId;
			IsAttribute = instanceAttribute.IsAttribute;
			InitMode = null;
			BindMode = null;
		}
		#endregion

		#region Public properties

		public object BrowseName  { get; internal set; }
		public object NamespaceUri  { get; internal set; }
		public object AttributeId  { get; internal set; }
		public bool IsAttribute  { get; internal set; }
		public InitMode? InitMode  { get; internal set; }
		public BindMode? BindMode  { get; internal set; }
		#endregion

	}

	/// <summary>
	/// Stores the annotations for all instance declaration of a model.
	/// </summary>
	public       class InstanceAnnotator
	{
		#region  Annotation State

		/// <summary>
		/// A null mode means the mode was never requested, so AdjustAnnotation leaves the
		/// annotation untouched.
		/// </summary>
		private InitMode? m_initMode = null;
		private BindMode? m_bindMode = null;

		#endregion

		#region  Public Methods

		/// <summary>
		/// Sets an <see cref="InitMode"/> to the instance declaration.
		/// </summary>
		/// <param name="initMode"> The InitMode.</param>
		/// <returns> A modified instance of the current instance.</returns>
		public InstanceAnnotator HasInitMode(InitMode initMode)
		{
			// Calls chain; a later call replaces the earlier mode.
			m_initMode = initMode;
			return this;
		}

		/// <summary>
		/// Sets an <see cref="BindMode"/> to the instance declaration.
		/// </summary>
		/// <param name="bindMode"> The BindMode.</param>
		/// <returns> A modified instance of the current instance.</returns>
		public InstanceAnnotator HasBindMode(BindMode bindMode)
		{
			m_bindMode = bindMode;
			return this;
		}
		#endregion

		#region  Internal Methods

		/// <summary>
		/// Adjusts an annotation at instantiation time of a model.
		/// </summary>
		/// <param name="annotation">The annotation to adjust.</param>
		internal void AdjustAnnotation(ref InstanceAnnotation annotation)
		{
			// When either mode is set, the set modes are overwritten, and a mode left null
			// here keeps any mode set earlier on the annotation.
			if (m_bindMode != null || m_initMode != null)
			{
				annotation = new InstanceAnnotation
				{
					BrowseName = annotation.BrowseName,
					NamespaceUri = annotation.NamespaceUri,
					AttributeId = annotation.AttributeId,
					IsAttribute = annotation.IsAttribute,
					BindMode = m_bindMode ?? annotation.BindMode,
					InitMode = m_initMode ?? annotation.InitMode
				};
			}
		}
		#endregion

	}

	/// <summary>
	/// Stores the annotations for all instance declarations of a model.
	/// </summary>
	public class ModelAnnotator
	{
		#region  Private fields

		/// <summary>
		/// Keyed by property name with default ordinal matching, so names must match exactly,
		/// including case.
		/// </summary>
		private readonly Dictionary<string, InstanceAnnotator> m_instances = new Dictionary<string, InstanceAnnotator>();

		#endregion


		#region  Private fields

		private InstanceAnnotator m_allInstances;
		#endregion

		#region  Public Methods

		/// <summary>
		/// Modifies the annotation of an instance declaration.
		/// </summary>
		/// <param name="propertyName"> The name of the property corresponding to the instance.</param>
		/// <returns>A new, if instance does not already exist else a modified instance.</returns>
		public InstanceAnnotator Instance(string propertyName)
		{
			// Repeat calls for the same name return the same annotator, so settings accumulate on
			// one object.
			if (m_instances.TryGetValue(propertyName, out InstanceAnnotator annotation))
			{
				return annotation;
			}
			// Add cannot collide here because the lookup just missed; a null propertyName throws.
			annotation = new InstanceAnnotator();
			m_instances.Add(propertyName, annotation);
			return annotation;
		}

		/// <summary>
		/// Modifies the annotation of all instance declarations.
		/// </summary>
		/// <returns>A new, if annotation does not already exist else a modified instance.</returns>
		public InstanceAnnotator AllProperties()
		{
			// Created lazily; while null, AdjustAnnotation skips the all-properties step.
			if (m_allInstances == null)
			{
				m_allInstances = new InstanceAnnotator();
			}
			return m_allInstances;
		}
		#endregion

		#region  Internal Methods
		/// <summary>
		/// Adjust an annotation at instantiation time of a model.
		/// </summary>
		/// <param name="propertyName">The name of the property corresponding to the annotation.</param>
		/// <param name="annotation">The annotation to modify.</param>
		internal void AdjustAnnotation(string propertyName, ref InstanceAnnotation annotation)
		{
			// The all-properties annotator runs first and the per-property one second, so a
			// per-property setting wins. Because each replaces only the modes it sets, a per-property
			// annotator with only BindMode set keeps an InitMode given for all properties.
			m_allInstances?.AdjustAnnotation(ref annotation);
			if (m_instances.TryGetValue(propertyName, out InstanceAnnotator instance))
			{
				instance.AdjustAnnotation(ref annotation);
			}
		}
		#endregion

	}
}
