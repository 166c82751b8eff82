using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using QUAREVIA.Framework.Core.ComponentsContract;

namespace QUAREVIA.Framework.Core.Components
{
	/// <summary>
	/// Maps types to single component instances, creates them from an XML list and fills
	/// constructor parameters from the map.
	/// </summary>
	public sealed class ComponentManager
	{
		private readonly Dictionary<Type, object> _components = new Dictionary<Type, object>();
		private readonly List<object> _configuredComponents = new List<object>();

		public void Register<T>(T component)
		{
			Register(typeof(T), component);
		}

		public void Register(Type type, object component)
		{
			lock (_components)
				_components[type] = component;
		}

		public object GetComponent(Type type)
		{
			lock (_components)
			{
				if (_components.TryGetValue(type, out object component))
					return component;
			}
			throw new InvalidOperationException($"Component {type.FullName} is not registered.");
		}

		public T CreateObject<T>()
		{
			return (T)CreateObject(typeof(T));
		}

		public object CreateObject(Type type)
		{
			// Uses the public constructor with the most parameters, and each parameter type must
			// already be registered. A component can therefore depend only on ones listed before
			// it. A type with no public constructor makes First throw.
			ConstructorInfo constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
			return constructor.Invoke(constructor.GetParameters().Select(p => GetComponent(p.ParameterType)).ToArray());
		}

		public void Load(string configurationFilePath)
		{
			var document = new XmlDocument();
			document.Load(configurationFilePath);
			foreach (XmlElement element in document.SelectNodes("/Components/Component"))
			{
				// An unknown type name throws and stops Load; components created before it stay
				// registered.
				Type type = Type.GetType(element.GetAttribute("type"), true);
				object component = CreateObject(type);
				Register(type, component);
				// Registered under every interface it implements, so a later component sharing an
				// interface replaces it for lookups.
				foreach (Type contract in type.GetInterfaces())
					Register(contract, component);
				_configuredComponents.Add(component);
			}
		}

		public void Start()
		{
			foreach (var component in _configuredComponents.OfType<IStartableComponent>())
				component.Start();
		}

		public void Stop()
		{
			// Reverse of start order, so dependants stop before what they depend on.
			foreach (var component in _configuredComponents.OfType<IStartableComponent>().Reverse())
				component.Stop();
		}
	}
}
