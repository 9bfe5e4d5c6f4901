/*
 * Hands out read repositories for entity types. It uses a DbContext from the service provider
 * unless the caller passes one in. Entity types that a subclass maps in FillSpecificRepositories
 * are resolved from the container as their mapped service type. Every other type gets a plain
 * ReadRepository over the context.
 */
using Microsoft.EntityFrameworkCore;
using Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Interfaces;
using System;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;

namespace Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Implementations
{
    public partial class BaseReadFactory<TContext> : IReadFactory where TContext : DbContext
    {
        private readonly IServiceProvider provider;
        private readonly Dictionary<Type, Type> typesCompliance;
        private readonly IReadFactory self;

        /// <summary>
        /// Resolved again on each access, so whether calls share one context depends on how the
        /// container registers TContext.
        /// </summary>
        private TContext DefaultContext => provider.GetRequiredService<TContext>();

        public BaseReadFactory(IServiceProvider provider)
        {
            this.provider = provider;

            typesCompliance = new Dictionary<Type, Type>();
            // Called from the constructor, so an override runs before a subclass constructor body
            // and must not rely on that subclass's fields.
            FillSpecificRepositories(typesCompliance);
            
            self = this;
        }

        protected virtual void FillSpecificRepositories(Dictionary<Type, Type> typesCompliance)
        {
        }

        DbContext IReadFactory.Context => DefaultContext;

        IReadRepository<TEntity> IReadFactory.Get<TEntity>()
        {
            return self.Get<TEntity>(DefaultContext);
        }

        IReadRepository<TEntity> IReadFactory.Get<TEntity>(DbContext context)
        {
            var t = typeof(TEntity);

            // A registered type is resolved from the container and cast to IReadRepository; if the
            // service is missing or of another type, null is returned rather than falling back.
            if (typesCompliance.ContainsKey(t))
                return provider.GetService(typesCompliance[t]) as IReadRepository<TEntity>;
            else
                return new ReadRepository<TEntity>(context);
        }
    }
}
