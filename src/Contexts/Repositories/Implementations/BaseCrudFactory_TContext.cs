/*
 * Builds CRUD and read repositories for entity types over an EF Core context of type TContext
 * taken from the service provider. Subclasses can map entity types to repository service types
 * when the factory is constructed. Get returns the mapped service when one exists and otherwise
 * wraps the context in a generic CrudRepository. The parameterless overloads call the
 * context-taking ones through the interface view, using the provider's TContext.
 */
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Interfaces;

namespace Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Implementations
{
    
    public partial class BaseCrudFactory<TContext>: ICrudFactory
        where TContext: DbContext
    {
        private readonly IServiceProvider provider;
        /// <summary>
        /// Maps each entity type to the service type of its specialised repository; filled once,
        /// during construction.
        /// </summary>
        private readonly Dictionary<Type, Type> typesCompliance;
        /// <summary>
        /// This instance viewed as ICrudFactory, needed because the members below are explicit
        /// interface implementations and cannot be called on this directly.
        /// </summary>
        private readonly ICrudFactory self;

        /// <summary>
        /// Resolved anew on every access; GetRequiredService throws if TContext is not registered.
        /// </summary>
        private TContext DefaultContext => provider.GetRequiredService<TContext>();

        public BaseCrudFactory(IServiceProvider provider)
        {
            this.provider = provider;
            
            this.typesCompliance = new Dictionary<Type, Type>();
            // This virtual call runs from the base constructor, so an override executes before the
            // derived constructor body and must not rely on the derived class's fields.
            FillSpecificRepositories(this.typesCompliance);
            
            this.self = this;
        }

        protected virtual void FillSpecificRepositories(Dictionary<Type, Type> typesCompliance)
        {
        }
        
        #region ICrudFactory
        
        DbContext ICrudFactory.Context{
            get => DefaultContext;
        }

        ICrudRepository<TEntity> ICrudFactory.Get<TEntity>()
        {
            return self.Get<TEntity>(DefaultContext);
        }

        ICrudRepository<TEntity> ICrudFactory.Get<TEntity>(DbContext context)
        {
            var type = typeof(TEntity);
            if(typesCompliance.ContainsKey(type)) {
                // A mapped repository comes from the provider and is not handed the given context;
                // GetService yields null when the type is not registered, and the as cast yields
                // null when it does not implement ICrudRepository<TEntity>.
                return provider.GetService(typesCompliance[type]) as ICrudRepository<TEntity>;
            } else {
                return new CrudRepository<TEntity>(context);
            }
        }

        IReadRepository<TEntity> ICrudFactory.GetRead<TEntity>()
        {
            return self.GetRead<TEntity>(DefaultContext);
        }

        IReadRepository<TEntity> ICrudFactory.GetRead<TEntity>(DbContext context)
        {
            // Reads go through a separately registered IReadFactory, so the type mapping above
            // does not apply to them.
            var factory = provider.GetService<IReadFactory>();
            return factory.Get<TEntity>(context);
        }
        
        #endregion
    }
}
