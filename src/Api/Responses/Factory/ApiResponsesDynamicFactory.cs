/*
 * Builds ApiResponse objects for common HTTP outcomes and composes a readable reason from a type
 * tag, an ID or update details. Generic overloads forward typeof(TType) to a Type overload, which
 * formats the reason and passes it to a string overload that sets the status code. The exception
 * text is left empty in every method except Response, which takes it as a parameter.
 */
using System;
using System.Linq;
using System.Net;
using Cyvatra.Libraries.CSharp.Extensions;
using Cyvatra.Libraries.CSharp.Updates.Partial;
using Microsoft.EntityFrameworkCore.Metadata;
using Sentry.Protocol;
using TypeExtend = Cyvatra.Libraries.CSharp.Extensions.TypeExtend;

namespace Cyvatra.Libraries.CSharp.Server.Api.Responses.Factory
{
    public class ApiResponsesDynamicFactory
    {
        /// <summary>
        /// Each access returns a new factory; it holds no state, so instances are interchangeable.
        /// </summary>
        public static ApiResponsesDynamicFactory Instance => new ApiResponsesDynamicFactory();

        public ApiResponse OK() => new ApiResponse( HttpStatusCode.OK );
        public ApiResponse OK<TData>( TData data ) => new ApiResponse<TData>( data );



        public ApiResponse AccessDenied<TType>() => AccessDenied( typeof( TType ) );
        public ApiResponse AccessDenied( Type type ) => AccessDenied( $"You haven't access to this { type.GetTag() }." );
        public ApiResponse AccessDenied( string reason ) => new ApiResponse( HttpStatusCode.Forbidden, string.Empty, reason );


        public ApiResponse BadUpdate<TType>( PartialUpdateContainer[] containers ) => BadUpdate( containers, typeof( TType ) );

        public ApiResponse BadUpdate( PartialUpdateContainer[] containers,
                                      Type type )
        {
            // A null array and an empty one both count as no updates; any non-empty array gets the
            // generic message, and both cases return 400.
            if ( ( containers?.Length ?? 0 ) == 0 )
            {
                return BadRequest( "Bad update. No send udpates." );
            }

            return BadRequest( "One from some updates is fail." );
        }


        public ApiResponse BadUpdate<TType>( PartialUpdateContainer container ) => BadUpdate( container, typeof( TType ) );

        public ApiResponse BadUpdate( PartialUpdateContainer container,
                                      Type type )
        {
            // Puts the container's Property and Update values into the reason, so the message
            // shows exactly what the client tried to change.
            return BadRequest( $"Bad update for { type.GetTag() }. Try update \"{ container.Property }\" property by \"{ container.Update }\"." );
        }


        public ApiResponse BadRequest( string reason ) => new ApiResponse( HttpStatusCode.BadRequest, string.Empty, reason );


        public ApiResponse NotFound<TType>( object id ) => NotFound( id, typeof( TType ) );

        /// <summary>
        /// For ID 42 the reason becomes the type's tag followed by " with same ID (#42) not
        /// found.", returned with status 404.
        /// </summary>
        public ApiResponse NotFound( object id,
                                     Type type ) =>
            NotFound( $"{ type.GetTag() } with same ID (#{ id }) not found." );

        public ApiResponse NotFound( string reason ) => new ApiResponse( HttpStatusCode.NotFound, string.Empty, reason );


        public ApiResponse NotAuthorizeAccess( string reason ) => new ApiResponse( HttpStatusCode.Unauthorized, string.Empty, reason );


        public ApiResponse InternalServerException( string reason )

            => new ApiResponse( HttpStatusCode.InternalServerError, string.Empty, reason );

        public ApiResponse Response( HttpStatusCode code,

                                     string exception,

                                     string reason )
            => new ApiResponse( code, exception, reason );
    }
}
