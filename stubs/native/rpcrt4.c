/* Stand-in for Windows' rpcrt4.dll (UuidCreateSequential, called by src/Backend/UUID.cs), built as librpcrt4.so:
   a time-based UUID from libuuid, its bytes put in GUID order. */
#include <uuid/uuid.h>

int UuidCreateSequential(unsigned char *guid)
{
    /* Data1, Data2 and Data3 are little-endian in a GUID; Data4 keeps its order */
    static const int order[16] = {3, 2, 1, 0, 5, 4, 7, 6, 8, 9, 10, 11, 12, 13, 14, 15};
    uuid_t uuid;
    uuid_generate_time(uuid);
    for (int i = 0; i < 16; i++)
        guid[i] = uuid[order[i]];
    return 0;
}
