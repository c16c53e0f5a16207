/*
 * Stand-in for the EtherCAT master card and its driver library (ElvaViaEtherCAT), which these
 * machines lack. It exports the entry points that SafeNativeMethods declares and models one
 * network (netId 0) of four slaves, by slave index:
 *   0: 1001 servo drive, axis 0    1: 1002 servo drive, axis 1
 *   2: 1003 digital I/O, DI 0-15 and DO 0-15 (DO n is wired to DI n)
 *   3: 1004 analog I/O, AI 0-3 and AO 0-3 (AO n is wired to AI n)
 * Axes move at 10000 units/s within -10000..10000, their positions worked out from a monotonic
 * clock at each call. On real hardware the master card's own library takes this one's place.
 */
#include <math.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <time.h>

#define ERR_INVALID_NETWORK_ID 10
#define ERR_SLAVE_NOT_SUPPORTED 17
#define ERR_INVALID_PARAMETER 21
#define ERR_OUT_OF_MEMORY 27
#define ERR_NOT_LOADED 100
#define ERR_SERVO_OFF 101
#define ERR_AXIS_ALARM 102
#define ERR_SDO_NOT_FOUND 103

#define AXIS_COUNT 2
#define SLAVE_COUNT 4
#define DIO_SLAVE 1003
#define DIO_CHANNELS 16
#define AIO_SLAVE 1004
#define AIO_SLAVE_INDEX 3
#define AIO_CHANNELS 4
#define SPEED 10000.0
#define TRAVEL 10000.0
#define SDO_CAPACITY 64
#define NO_SLAVE 0xFFFF

enum { STOPPED, MOVING, CONTINUOUS, HOMING };
enum { AL_OP = 8 };
enum { FLAG_SVON = 1, FLAG_ALARM = 2, FLAG_MOVING = 4 };
enum { DI_NEG_LIMIT = 1, DI_POS_LIMIT = 2, DI_ORIGIN = 4 };
enum { HOME_BUSY = 1, HOME_DONE = 2, HOME_ERROR = 4 };

typedef struct {
    int svon, alarm, state, homeMode, homeFlags;
    double pos, vel, stopAt, homeSpeed;
    double since; /* clock time at which pos was last worked out */
} Axis;

typedef struct {
    int slave, index, subIndex, value;
} SdoObject;

static int loaded;
static int cmdIdx;
static Axis axes[AXIS_COUNT];
static uint32_t doStates;
static int aoValues[AIO_CHANNELS];
static SdoObject sdo[SDO_CAPACITY];
static int sdoCount;

static double now(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec + ts.tv_nsec / 1e9;
}

/* Checks the device and the network; 0 when the call may go on. */
static int check(int netId, int *err)
{
    *err = !loaded ? ERR_NOT_LOADED : netId != 0 ? ERR_INVALID_NETWORK_ID : 0;
    return *err;
}

static int fail(int *err, int code)
{
    *err = code;
    return 0;
}

/* A command is taken: a nonzero command index. */
static int taken(void)
{
    if (++cmdIdx <= 0)
        cmdIdx = 1;
    return cmdIdx;
}

/* Brings an axis's position up to the clock; a move that reaches its end stops there. */
static void update(Axis *a)
{
    double t = now();
    if (a->state != STOPPED) {
        double pos = a->pos + a->vel * (t - a->since);
        if ((a->vel > 0 && pos >= a->stopAt) || (a->vel < 0 && pos <= a->stopAt) || a->vel == 0) {
            a->pos = a->stopAt;
            a->vel = 0;
            if (fabs(a->pos) >= TRAVEL)
                a->alarm = 1;
            if (a->state == HOMING)
                a->homeFlags = a->pos == 0 ? HOME_DONE : HOME_ERROR;
            a->state = STOPPED;
        } else {
            a->pos = pos;
        }
    }
    a->since = t;
}

static Axis *axis(int netId, int axisId, int *err)
{
    if (check(netId, err))
        return NULL;
    if (axisId < 0 || axisId >= AXIS_COUNT) {
        *err = ERR_INVALID_PARAMETER;
        return NULL;
    }
    update(&axes[axisId]);
    return &axes[axisId];
}

/* An axis that may start a move: servo on and no alarm. */
static Axis *movable(int netId, int axisId, int *err)
{
    Axis *a = axis(netId, axisId, err);
    if (a && !a->svon)
        *err = ERR_SERVO_OFF;
    else if (a && a->alarm)
        *err = ERR_AXIS_ALARM;
    return *err ? NULL : a;
}

static double clamp(double pos)
{
    return pos > TRAVEL ? TRAVEL : pos < -TRAVEL ? -TRAVEL : pos;
}

static void start(Axis *a, int state, double stopAt, double speed)
{
    a->state = state;
    a->stopAt = clamp(stopAt);
    a->vel = a->stopAt > a->pos ? speed : a->stopAt < a->pos ? -speed : 0;
    update(a);
}

static void stop(Axis *a)
{
    if (a->state == HOMING)
        a->homeFlags = 0;
    a->state = STOPPED;
    a->vel = 0;
}

int ecGn_LoadDevice(int *err)
{
    int i;
    memset(axes, 0, sizeof axes);
    for (i = 0; i < AXIS_COUNT; i++) {
        axes[i].homeSpeed = SPEED;
        axes[i].since = now();
    }
    doStates = 0;
    memset(aoValues, 0, sizeof aoValues);
    sdoCount = 0;
    loaded = 1;
    *err = 0;
    return 1;
}

int ecGn_UnloadDevices(int *err)
{
    if (check(0, err))
        return 0;
    loaded = 0;
    return 1;
}

void ecUtl_GetErrorString(int code, char *buffer, int bufferLen)
{
    const char *text;
    switch (code) {
    case 0: text = "success"; break;
    case ERR_INVALID_NETWORK_ID: text = "invalid network id"; break;
    case ERR_SLAVE_NOT_SUPPORTED: text = "slave not supported"; break;
    case ERR_INVALID_PARAMETER: text = "invalid parameter"; break;
    case ERR_OUT_OF_MEMORY: text = "out of memory"; break;
    case ERR_NOT_LOADED: text = "device not loaded"; break;
    case ERR_SERVO_OFF: text = "servo is off"; break;
    case ERR_AXIS_ALARM: text = "axis in alarm"; break;
    case ERR_SDO_NOT_FOUND: text = "SDO object not found"; break;
    default: text = "unknown error"; break;
    }
    if (buffer && bufferLen > 0)
        snprintf(buffer, bufferLen, "%s", text);
}

int ecmGn_GetAxisList(int netId, uint8_t *axisIds, uint8_t arrayLen, int *err)
{
    int i;
    if (check(netId, err))
        return 0;
    if (!axisIds)
        return fail(err, ERR_INVALID_PARAMETER);
    for (i = 0; i < AXIS_COUNT && i < arrayLen; i++)
        axisIds[i] = (uint8_t)i;
    return i;
}

int ecmGn_AxisToSlaveID(int netId, int axisId, int *err)
{
    return axis(netId, axisId, err) ? 1001 + axisId : NO_SLAVE;
}

int ecmGn_AxisToSlaveIndex(int netId, int axisId, int *err)
{
    return axis(netId, axisId, err) ? axisId : -1;
}

int ecSlv_GetAlState_A(int netId, int slaveIndex, int *err)
{
    if (check(netId, err))
        return 0;
    if (slaveIndex < 0 || slaveIndex >= SLAVE_COUNT)
        return fail(err, ERR_INVALID_PARAMETER);
    return AL_OP;
}

/* The SDO object (slave, index, subIndex), or NULL. */
static SdoObject *sdoFind(int slaveIndex, int index, int subIndex)
{
    int i;
    for (i = 0; i < sdoCount; i++)
        if (sdo[i].slave == slaveIndex && sdo[i].index == index && sdo[i].subIndex == subIndex)
            return &sdo[i];
    return NULL;
}

/* Checks an SDO call's arguments and returns the mask of dataSize bytes, 0 when refused. */
static uint32_t sdoMask(int netId, int slaveIndex, int dataSize, int *data, int *err)
{
    if (check(netId, err))
        return 0;
    if (slaveIndex < 0 || slaveIndex >= SLAVE_COUNT || !data
        || (dataSize != 1 && dataSize != 2 && dataSize != 4))
        return fail(err, ERR_INVALID_PARAMETER);
    return dataSize == 4 ? 0xFFFFFFFFu : (1u << (dataSize * 8)) - 1;
}

int ecSlv_ReadCoeSdo_A(int netId, int slaveIndex, int index, int subIndex, int comptAccess,
    int dataSize, int *data, int *err)
{
    SdoObject *o;
    uint32_t mask = sdoMask(netId, slaveIndex, dataSize, data, err);
    if (!mask)
        return 0;
    o = sdoFind(slaveIndex, index, subIndex);
    if (!o)
        return fail(err, ERR_SDO_NOT_FOUND);
    *data = (int)((uint32_t)o->value & mask);
    return 1;
}

int ecSlv_WriteCoeSdo_A(int netId, int slaveIndex, int index, int subIndex, int comptAccess,
    int dataSize, int *data, int *err)
{
    SdoObject *o;
    uint32_t mask = sdoMask(netId, slaveIndex, dataSize, data, err);
    if (!mask)
        return 0;
    o = sdoFind(slaveIndex, index, subIndex);
    if (!o) {
        if (sdoCount == SDO_CAPACITY)
            return fail(err, ERR_OUT_OF_MEMORY);
        o = &sdo[sdoCount++];
        o->slave = slaveIndex;
        o->index = index;
        o->subIndex = subIndex;
    }
    o->value = (int)((uint32_t)*data & mask);
    return 1;
}

int ecmSxCtl_GetSvon(int netId, int axisId, int *err)
{
    Axis *a = axis(netId, axisId, err);
    return a ? a->svon : 0;
}

uint16_t ecmSxSt_GetFlags(int netId, int axisId, int *err)
{
    Axis *a = axis(netId, axisId, err);
    if (!a)
        return 0;
    return (uint16_t)((a->svon ? FLAG_SVON : 0) | (a->alarm ? FLAG_ALARM : 0)
        | (a->state != STOPPED ? FLAG_MOVING : 0));
}

uint16_t ecmSxSt_GetDI(int netId, int axisId, int *err)
{
    Axis *a = axis(netId, axisId, err);
    if (!a)
        return 0;
    return (uint16_t)((a->pos <= -TRAVEL ? DI_NEG_LIMIT : 0) | (a->pos >= TRAVEL ? DI_POS_LIMIT : 0)
        | (a->pos == 0 ? DI_ORIGIN : 0));
}

int ecmSxSt_GetMotState(int netId, int axisId, int *err)
{
    Axis *a = axis(netId, axisId, err);
    return a ? a->state : 0;
}

double ecmSxSt_GetCurTorque(int netId, int axisId, int *err)
{
    Axis *a = axis(netId, axisId, err);
    return a ? fabs(a->vel) / SPEED * 50.0 : 0;
}

/* An axis for a read whose source is 0 (command) or 1 (feedback). */
static Axis *source(int netId, int axisId, int src, int *err)
{
    Axis *a = axis(netId, axisId, err);
    if (a && src != 0 && src != 1) {
        *err = ERR_INVALID_PARAMETER;
        return NULL;
    }
    return a;
}

double ecmSxSt_GetPosition(int netId, int axisId, int src, int *err)
{
    Axis *a = source(netId, axisId, src, err);
    return a ? a->pos : 0;
}

double ecmSxSt_GetCurSpeed(int netId, int axisId, int src, int *err)
{
    Axis *a = source(netId, axisId, src, err);
    return a ? a->vel : 0;
}

int ecmSxCtl_SetSvon(int netId, int axisId, int on, int *err)
{
    Axis *a = axis(netId, axisId, err);
    if (!a)
        return 0;
    if (!on)
        stop(a);
    a->svon = on != 0;
    return taken();
}

int ecmSxCtl_ResetAlm(int netId, int axisId, int *err)
{
    Axis *a = axis(netId, axisId, err);
    if (!a)
        return 0;
    a->alarm = 0;
    return taken();
}

int ecmSxMot_MoveStart(int netId, int axisId, double distance, int *err)
{
    Axis *a = movable(netId, axisId, err);
    if (!a)
        return 0;
    start(a, MOVING, a->pos + distance, SPEED);
    return taken();
}

int ecmSxMot_MoveToStart(int netId, int axisId, double position, int *err)
{
    Axis *a = movable(netId, axisId, err);
    if (!a)
        return 0;
    start(a, MOVING, position, SPEED);
    return taken();
}

int ecmSxMot_VMoveStart(int netId, int axisId, int dir, int *err)
{
    Axis *a = movable(netId, axisId, err);
    if (!a)
        return 0;
    if (dir != 0 && dir != 1)
        return fail(err, ERR_INVALID_PARAMETER);
    start(a, CONTINUOUS, dir ? TRAVEL : -TRAVEL, SPEED);
    return taken();
}

int ecmSxMot_Stop(int netId, int axisId, int isDecStop, int isWaitCompt, int *err)
{
    Axis *a = axis(netId, axisId, err);
    if (!a)
        return 0;
    stop(a);
    return taken();
}

/* Checks a multi-axis call's axis list; 0 when the call may go on. */
static int axisList(int netId, int count, const int *ids, int *err)
{
    int i;
    if (check(netId, err))
        return *err;
    if (count < 1 || count > AXIS_COUNT || !ids)
        return *err = ERR_INVALID_PARAMETER;
    for (i = 0; i < count; i++)
        if (!axis(netId, ids[i], err))
            return *err;
    return 0;
}

int ecmMxMot_MoveToStart(int netId, int count, int *ids, double *positions, int *err)
{
    int i;
    if (axisList(netId, count, ids, err))
        return 0;
    if (!positions)
        return fail(err, ERR_INVALID_PARAMETER);
    for (i = 0; i < count; i++)
        if (!movable(netId, ids[i], err))
            return 0;
    for (i = 0; i < count; i++)
        start(&axes[ids[i]], MOVING, positions[i], SPEED);
    return taken();
}

int ecmMxMot_Stop(int netId, int count, int *ids, int option, int mode, int *err)
{
    int i;
    if (axisList(netId, count, ids, err))
        return 0;
    for (i = 0; i < count; i++)
        stop(&axes[ids[i]]);
    return taken();
}

int ecmHomeCfg_SetMode(int netId, int axisId, int homeMode, int *err)
{
    Axis *a = axis(netId, axisId, err);
    if (!a)
        return 0;
    a->homeMode = homeMode;
    return taken();
}

int ecmHomeCfg_SetSpeedPatt(int netId, int axisId, int speedMode, double workSpeed, double accel,
    double decel, double specVel, int *err)
{
    Axis *a = axis(netId, axisId, err);
    if (!a)
        return 0;
    if (!(workSpeed > 0))
        return fail(err, ERR_INVALID_PARAMETER);
    a->homeSpeed = workSpeed;
    return taken();
}

/* Searches for the origin at position 0 in the given direction; the other way runs to the end. */
int ecmHomeMot_MoveStart(int netId, int axisId, int direction, int *err)
{
    Axis *a = movable(netId, axisId, err);
    int originAhead;
    if (!a)
        return 0;
    if (direction != 0 && direction != 1)
        return fail(err, ERR_INVALID_PARAMETER);
    originAhead = direction ? a->pos <= 0 : a->pos >= 0;
    a->homeFlags = HOME_BUSY;
    start(a, HOMING, originAhead ? 0 : direction ? TRAVEL : -TRAVEL, a->homeSpeed);
    return taken();
}

int ecmHomeSt_IsBusy(int netId, int axisId, int *err)
{
    Axis *a = axis(netId, axisId, err);
    return a ? a->state == HOMING : 0;
}

uint16_t ecmHomeSt_GetFlags(int netId, int axisId, int *err)
{
    Axis *a = axis(netId, axisId, err);
    return a ? (uint16_t)a->homeFlags : 0;
}

/* Checks a channel of the I/O module at the given address; 0 when the call may go on. */
static int channel(int netId, uint16_t addr, int slave, uint32_t ch, uint32_t count, int *err)
{
    if (check(netId, err))
        return *err;
    if (addr != slave)
        return *err = ERR_SLAVE_NOT_SUPPORTED;
    if (ch >= count)
        return *err = ERR_INVALID_PARAMETER;
    return 0;
}

/* Checks channels start..start+count-1 of the DIO module and returns their mask. */
static uint32_t multi(int netId, uint16_t addr, uint32_t start, uint8_t count, int *err)
{
    if (check(netId, err))
        return 0;
    if (addr != DIO_SLAVE)
        return fail(err, ERR_SLAVE_NOT_SUPPORTED);
    if (start > DIO_CHANNELS || start + count > DIO_CHANNELS)
        return fail(err, ERR_INVALID_PARAMETER);
    return ((1u << count) - 1) << start;
}

/* The module that owns a network channel: its address, or 0xFFFF. */
static int slaveId(int netId, uint32_t ch, uint32_t count, int slave, int *err)
{
    if (check(netId, err))
        return NO_SLAVE;
    if (ch >= count) {
        *err = ERR_INVALID_PARAMETER;
        return NO_SLAVE;
    }
    return slave;
}

int ecdiGetSlaveID(int netId, uint32_t ch, int *err)
{
    return slaveId(netId, ch, DIO_CHANNELS, DIO_SLAVE, err);
}

int ecdoGetSlaveID(int netId, uint32_t ch, int *err)
{
    return slaveId(netId, ch, DIO_CHANNELS, DIO_SLAVE, err);
}

int ecdiGetOne_L(int netId, uint16_t addr, int ch, int *err)
{
    if (channel(netId, addr, DIO_SLAVE, (uint32_t)ch, DIO_CHANNELS, err))
        return 0;
    return (doStates >> ch) & 1;
}

int ecdoGetOne_L(int netId, uint16_t addr, uint32_t ch, int *err)
{
    if (channel(netId, addr, DIO_SLAVE, ch, DIO_CHANNELS, err))
        return 0;
    return (doStates >> ch) & 1;
}

uint32_t ecdiGetMulti_L(int netId, uint16_t addr, uint32_t start, uint8_t count, int *err)
{
    uint32_t mask = multi(netId, addr, start, count, err);
    return *err ? 0 : (doStates & mask) >> start;
}

uint32_t ecdoGetMulti_L(int netId, uint16_t addr, uint32_t start, uint8_t count, int *err)
{
    uint32_t mask = multi(netId, addr, start, count, err);
    return *err ? 0 : (doStates & mask) >> start;
}

int ecdoPutOne_L(int netId, uint16_t addr, int ch, int state, int *err)
{
    if (channel(netId, addr, DIO_SLAVE, (uint32_t)ch, DIO_CHANNELS, err))
        return 0;
    doStates = state ? doStates | (1u << ch) : doStates & ~(1u << ch);
    return 1;
}

int ecdoPutMulti_L(int netId, uint16_t addr, uint32_t start, uint8_t count, uint32_t states, int *err)
{
    uint32_t mask = multi(netId, addr, start, count, err);
    if (*err)
        return 0;
    doStates = (doStates & ~mask) | ((states << start) & mask);
    return 1;
}

static int numChannels(int netId, int *err)
{
    return check(netId, err) ? 0 : AIO_CHANNELS;
}

static int aioSlaveIndex(int netId, uint32_t ch, int *err)
{
    return slaveId(netId, ch, AIO_CHANNELS, AIO_SLAVE_INDEX, err) == NO_SLAVE ? -1 : AIO_SLAVE_INDEX;
}

/* The raw value on AI/AO channel ch, after checking it. */
static int aioValue(int netId, uint32_t ch, int *err)
{
    return slaveId(netId, ch, AIO_CHANNELS, AIO_SLAVE, err) == NO_SLAVE ? 0 : aoValues[ch];
}

static int aioValue_L(int netId, uint16_t addr, int ch, int *err)
{
    return channel(netId, addr, AIO_SLAVE, (uint32_t)ch, AIO_CHANNELS, err) ? 0 : aoValues[ch];
}

static double volts(int raw)
{
    return raw * 10.0 / 32767;
}

int ecaiGetNumChannels(int netId, int *err) { return numChannels(netId, err); }
int ecaoGetNumChannels(int netId, int *err) { return numChannels(netId, err); }
int ecaiGetSlaveID(int netId, uint32_t ch, int *err) { return slaveId(netId, ch, AIO_CHANNELS, AIO_SLAVE, err); }
int ecaoGetSlaveID(int netId, uint32_t ch, int *err) { return slaveId(netId, ch, AIO_CHANNELS, AIO_SLAVE, err); }
int ecaiGetSlaveIndex(int netId, uint32_t ch, int *err) { return aioSlaveIndex(netId, ch, err); }
int ecaoGetSlaveIndex(int netId, uint32_t ch, int *err) { return aioSlaveIndex(netId, ch, err); }
int ecaiGetChanVal_I(int netId, uint32_t ch, int *err) { return aioValue(netId, ch, err); }
int ecaoGetOutValue_I(int netId, uint32_t ch, int *err) { return aioValue(netId, ch, err); }
int ecaiGetChanVal_I_L(int netId, uint16_t addr, int ch, int *err) { return aioValue_L(netId, addr, ch, err); }
double ecaiGetChanVal_F(int netId, uint32_t ch, int *err) { return volts(aioValue(netId, ch, err)); }
double ecaiGetChanVal_F_L(int netId, uint16_t addr, int ch, int *err) { return volts(aioValue_L(netId, addr, ch, err)); }

int ecaoSetChanVal_I(int netId, uint32_t ch, int value, int *err)
{
    aioValue(netId, ch, err);
    if (*err)
        return 0;
    if (value < -32768 || value > 32767)
        return fail(err, ERR_INVALID_PARAMETER);
    aoValues[ch] = value;
    return 1;
}
