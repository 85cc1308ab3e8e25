/*
 * AutoMapper profile whose constructor hands itself to MapSensors.Map to set up its maps.
 */
using AutoMapper;

namespace Server.Helmets.Query.Repository.Mappers
{
    public class MappingProfile : Profile
    {
        public MappingProfile()
        {
            MapSensors.Map(this);
        }
    }
}
