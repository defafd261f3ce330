// Stand-in for the host ERP shell's metadata framework (Sage.PL.Common.Metadata.*): DTOs over XML and the
// service factory over the host's container. Not the real framework.
using System;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.Common.Metadata.ApplicationLayer.Server.Repositories;
using Sage.PL.Common.Metadata.ApplicationLayer.Server.Tools;
using Unity;

namespace Sage.PL.Common.Metadata.API
{
    public class MetadataField<T>
    {
        public T Value { get; set; }
    }
}

namespace Sage.PL.Common.Metadata.API.DTO
{
    public class MetadataDTO
    {
        public string Xml { get; set; }
    }
}

namespace Sage.PL.Common.Metadata.API.Enums
{
    public enum WindowType { CreateButtons }
}

namespace Sage.PL.Common.Metadata.API.Services
{
    public interface IDataMetadataService { }

    public interface IMetadataDTOFactory
    {
        T Create<T>(string name, bool withDefaultValues) where T : MetadataDTO, new();
    }
}

namespace Sage.PL.Common.Metadata.ApplicationLayer.Server.Repositories
{
    public interface IUIMetadataRepository { }
}

namespace Sage.PL.Common.Metadata.ApplicationLayer.Server.Tools
{
    public interface IServiceFactory
    {
        object ConstructService(Type serviceType);

        T Resolve<T>();
    }

    /// <summary>The metadata services, resolving through the host's container.</summary>
    public class MetadataServices : IServiceFactory, IDataMetadataService, IUIMetadataRepository, IMetadataDTOFactory
    {
        private readonly IUnityContainer _container;

        public MetadataServices(IUnityContainer container) => _container = container;

        public object ConstructService(Type serviceType) => _container.Resolve(serviceType);

        public T Resolve<T>() => _container.Resolve<T>();

        public T Create<T>(string name, bool withDefaultValues) where T : MetadataDTO, new() => new T { Xml = $"<{name} />" };
    }
}
