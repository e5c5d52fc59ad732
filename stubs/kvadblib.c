/* Stand-in for the native CAN database library kvadblib, which can't be had here. It keeps
   databases, messages, signals, nodes, attributes and enum values in memory, exports the calls
   that kvadblibC.NativeMethods declares, and adds the calls that create the handles. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

enum { DB = 1, MSG, NODE, SIG, ENV, DEF, ATTR, ENUMVAL, RECV }; /* MSG..SIG match the attribute owners */
static const int err[] = { 0, -2, -4, -9, -5, 0, -10, -10, -3, -9 }; /* a kind's status when missing */
enum { OK = 0, PARAM = -3, ONLY_ONE = -11, WRONG_OWNER = -12, MUX = -2 };

typedef struct Obj Obj;
struct Obj
{
    int kind, n, dlc, start, len, enc, type, mode, owns, ival, imin, imax, edef;
    unsigned id, flags;
    double factor, offset, min, max, fval, fmin, fmax;
    Obj *owner, *ref, **kids; /* ref: a message's sender, a receiver's node, an attribute's definition */
};

static int is(Obj *o, int kind)
{
    return o && o->kind == kind;
}
static Obj *db(Obj *o)
{
    while (o->owner)
        o = o->owner;
    return o;
}
static int at(Obj *o, Obj *k)
{
    for (int i = 0; i < o->n; i++)
        if (o->kids[i] == k)
            return i;
    return -1;
}
/* 0 when o is of kind ok and holds k of kind kk, else the missing one's status */
static int check(Obj *o, int ok, Obj *k, int kk)
{
    if (!is(o, ok))
        return err[ok];
    int i = at(o, k);
    return i < 0 || o->kids[i]->kind != kk ? err[kk] : OK;
}
static int add(Obj *owner, int kind, void **h)
{
    Obj *o = calloc(1, sizeof *o);
    o->kind = kind;
    o->owner = owner;
    if (owner)
    {
        owner->kids = realloc(owner->kids, (owner->n + 1) * sizeof *owner->kids);
        owner->kids[owner->n++] = o;
    }
    *h = o;
    return OK;
}
static void drop(Obj *o)
{
    while (o->n)
        drop(o->kids[--o->n]);
    free(o->kids);
    free(o);
}
static void discard(Obj *o, int i)
{
    Obj *k = o->kids[i];
    o->kids[i] = o->kids[--o->n];
    drop(k);
}
/* Drops what refers to x under o: receivers of a node, attributes of a definition, a sender. */
static void forget(Obj *o, Obj *x)
{
    if (o->ref == x)
        o->ref = NULL;
    for (int i = o->n - 1; i >= 0; i--)
        if (o->kids[i]->ref == x && o->kids[i]->kind != MSG)
            discard(o, i);
        else
            forget(o->kids[i], x);
}
static int del(Obj *o, int ok, Obj *k, int kk)
{
    int r = check(o, ok, k, kk);
    if (r)
        return r;
    forget(db(o), k);
    discard(o, at(o, k));
    return OK;
}
static int receiver(Obj *s, Obj *n)
{
    for (int i = 0; i < s->n; i++)
        if (s->kids[i]->kind == RECV && s->kids[i]->ref == n)
            return i;
    return -1;
}

/* Creation calls: only the native layer fills a handle. */
int kvaDbOpen(void **dh)
{
    return add(NULL, DB, dh);
}
int kvaDbAddMsg(Obj *dh, void **mh)
{
    return is(dh, DB) ? add(dh, MSG, mh) : err[DB];
}
int kvaDbAddNode(Obj *dh, void **nh)
{
    return is(dh, DB) ? add(dh, NODE, nh) : err[DB];
}
int kvaDbAddSignal(Obj *mh, Obj **sh)
{
    if (!is(mh, MSG))
        return err[MSG];
    add(mh, SIG, (void **)sh);
    (*sh)->len = 8;
    (*sh)->type = 2; /* Unsigned */
    (*sh)->factor = 1;
    return OK;
}
int kvaDbAddAttributeDefinition(Obj *dh, void **adh)
{
    return is(dh, DB) ? add(dh, DEF, adh) : err[DB];
}
int kvaDbAddAttribute(Obj *o, Obj *adh, Obj **ah)
{
    if (!o || o->kind < DB || o->kind > SIG)
        return PARAM;
    int r = check(db(o), DB, adh, DEF);
    if (r)
        return r;
    if (adh->owns != o->kind)
        return WRONG_OWNER;
    add(o, ATTR, (void **)ah);
    (*ah)->ref = adh;
    (*ah)->ival = adh->type == 4 ? adh->edef : adh->ival;
    (*ah)->fval = adh->fval;
    return OK;
}
int kvaDbAddEnumValue(Obj *sh, int value, Obj **eh)
{
    if (!is(sh, SIG))
        return err[SIG];
    add(sh, ENUMVAL, (void **)eh);
    (*eh)->ival = value;
    return OK;
}

int kvaDbClose(Obj *dh)
{
    if (!is(dh, DB))
        return err[DB];
    drop(dh);
    return OK;
}
int kvaDbSetFlags(Obj *dh, unsigned flags)
{
    return is(dh, DB) ? (dh->flags = flags, OK) : err[DB];
}
int kvaDbDeleteMsg(Obj *dh, Obj *mh)
{
    return del(dh, DB, mh, MSG);
}
int kvaDbDeleteNode(Obj *dh, Obj *nh)
{
    return del(dh, DB, nh, NODE);
}
int kvaDbDeleteSignal(Obj *mh, Obj *sh)
{
    return del(mh, MSG, sh, SIG);
}

int kvaDbSetMsgId(Obj *mh, unsigned id, unsigned flags)
{
    return is(mh, MSG) ? (mh->id = id, mh->flags = flags, OK) : err[MSG];
}
int kvaDbSetMsgIdEx(Obj *mh, unsigned id)
{
    return is(mh, MSG) ? (mh->id = id, OK) : err[MSG];
}
int kvaDbSetMsgFlags(Obj *mh, unsigned flags)
{
    return is(mh, MSG) ? (mh->flags = flags, OK) : err[MSG];
}
int kvaDbSetMsgDlc(Obj *mh, int dlc)
{
    return is(mh, MSG) ? (mh->dlc = dlc, OK) : err[MSG];
}
int kvaDbSetMsgSendNode(Obj *mh, Obj *nh)
{
    if (!is(mh, MSG))
        return err[MSG];
    int r = check(db(mh), DB, nh, NODE);
    if (!r)
        mh->ref = nh;
    return r;
}

/* Walks the signal's bits from the one it starts at, reading them into *v or storing them from it.
   Bit n is bit n%8 of byte n/8; a first pass checks that all lie within dlc bytes. */
static int bits(Obj *s, unsigned char *data, int dlc, uint64_t *v, int store)
{
    if (!is(s, SIG))
        return err[SIG];
    if (s->len < 1 || s->len > 64)
        return PARAM;
    for (int pass = 0; pass < 2; pass++)
        for (int j = 0, p = s->start; j < s->len; j++)
        {
            if (p < 0 || p >= dlc * 8)
                return PARAM;
            uint64_t m = (uint64_t)1 << (s->enc ? s->len - 1 - j : j); /* Motorola starts at the top */
            unsigned char b = 1 << p % 8, *d = data + p / 8;
            if (pass && store)
                *d = *v & m ? *d | b : *d & ~b;
            else if (pass)
                *v |= *d & b ? m : 0;
            p = !s->enc ? p + 1 : p % 8 ? p - 1 : p + 15;
        }
    return OK;
}
int kvaDbStoreSignalValueRaw(Obj *sh, unsigned char *data, int dlc, uint64_t value)
{
    return bits(sh, data, dlc, &value, 1);
}
int kvaDbRetrieveSignalValueRaw(Obj *sh, uint64_t *f, unsigned char *data, int dlc)
{
    *f = 0;
    return bits(sh, data, dlc, f, 0);
}
int kvaDbRetrieveSignalValuePhys(Obj *sh, double *f, unsigned char *data, int dlc)
{
    uint64_t v = 0;
    uint32_t low;
    float single;
    double x;
    int r = bits(sh, data, dlc, &v, 0);
    if (r)
        return r;
    low = (uint32_t)v;
    memcpy(&single, &low, 4);
    memcpy(&x, &v, 8);
    x = sh->type == 1 ? (double)((int64_t)(v << (64 - sh->len)) >> (64 - sh->len))
      : sh->type == 3 ? single : sh->type == 4 ? x : (double)v;
    *f = x * sh->factor + sh->offset;
    return OK;
}

int kvaDbSetSignalValueLimits(Obj *sh, double minval, double maxval)
{
    return is(sh, SIG) ? (sh->min = minval, sh->max = maxval, OK) : err[SIG];
}
int kvaDbSetSignalValueScaling(Obj *sh, double factor, double offset)
{
    return is(sh, SIG) ? (sh->factor = factor, sh->offset = offset, OK) : err[SIG];
}
int kvaDbSetSignalValueSize(Obj *sh, int startbit, int length)
{
    return is(sh, SIG) ? (sh->start = startbit, sh->len = length, OK) : err[SIG];
}
int kvaDbSetSignalEncoding(Obj *sh, int e)
{
    return is(sh, SIG) ? (sh->enc = e, OK) : err[SIG];
}
int kvaDbSetSignalRepresentationType(Obj *sh, int t)
{
    return is(sh, SIG) ? (sh->type = t, OK) : err[SIG];
}
int kvaDbSetSignalMode(Obj *sh, int mux)
{
    if (!is(sh, SIG))
        return err[SIG];
    for (int i = 0; mux == MUX && i < sh->owner->n; i++)
        if (sh->owner->kids[i] != sh && is(sh->owner->kids[i], SIG) && sh->owner->kids[i]->mode == MUX)
            return ONLY_ONE;
    sh->mode = mux;
    return OK;
}

int kvaDbAddReceiveNodeToSignal(Obj *sh, Obj *nh)
{
    if (!is(sh, SIG))
        return err[SIG];
    int r = check(db(sh), DB, nh, NODE);
    void *h;
    if (!r && receiver(sh, nh) < 0)
        add(sh, RECV, &h), ((Obj *)h)->ref = nh;
    return r;
}
int kvaDbRemoveReceiveNodeFromSignal(Obj *sh, Obj *nh)
{
    if (!is(sh, SIG))
        return err[SIG];
    int i = receiver(sh, nh);
    if (i < 0)
        return err[NODE];
    discard(sh, i);
    return OK;
}
int kvaDbSignalContainsReceiveNode(Obj *sh, Obj *nh)
{
    return !is(sh, SIG) ? err[SIG] : receiver(sh, nh) < 0 ? err[NODE] : OK;
}

int kvaDbDeleteAttributeDefinition(Obj *dh, Obj *adh)
{
    return del(dh, DB, adh, DEF);
}
int kvaDbSetAttributeDefinitionType(Obj *adh, int t)
{
    return is(adh, DEF) ? (adh->type = t, OK) : err[DEF];
}
int kvaDbSetAttributeDefinitionOwner(Obj *adh, int owner)
{
    return is(adh, DEF) ? (adh->owns = owner, OK) : err[DEF];
}
int kvaDbSetAttributeDefinitionEnumDefault(Obj *adh, int value)
{
    return is(adh, DEF) ? (adh->edef = value, OK) : err[DEF];
}
int kvaDbSetAttributeDefinitionInt(Obj *adh, int def, int min, int max)
{
    return is(adh, DEF) ? (adh->ival = def, adh->imin = min, adh->imax = max, OK) : err[DEF];
}
int kvaDbSetAttributeDefinitionFloat(Obj *adh, float def, float min, float max)
{
    return is(adh, DEF) ? (adh->fval = def, adh->fmin = min, adh->fmax = max, OK) : err[DEF];
}

int kvaDbDeleteAttribute(Obj *dh, Obj *ah)
{
    return del(dh, DB, ah, ATTR);
}
int kvaDbDeleteMsgAttribute(Obj *mh, Obj *ah)
{
    return del(mh, MSG, ah, ATTR);
}
int kvaDbDeleteSignalAttribute(Obj *sh, Obj *ah)
{
    return del(sh, SIG, ah, ATTR);
}
int kvaDbDeleteNodeAttribute(Obj *nh, Obj *ah)
{
    return del(nh, NODE, ah, ATTR);
}
/* An attribute takes a value of its definition's type (Integer 1, Float 3, Enumeration 4) within its range. */
int kvaDbSetAttributeValueInt(Obj *ah, int val)
{
    if (!is(ah, ATTR))
        return err[ATTR];
    if (ah->ref->type != 1 || val < ah->ref->imin || val > ah->ref->imax)
        return PARAM;
    ah->ival = val;
    return OK;
}
int kvaDbSetAttributeValueFloat(Obj *ah, float val)
{
    if (!is(ah, ATTR))
        return err[ATTR];
    if (ah->ref->type != 3 || val < ah->ref->fmin || val > ah->ref->fmax)
        return PARAM;
    ah->fval = val;
    return OK;
}
int kvaDbSetAttributeValueEnumeration(Obj *ah, int val)
{
    if (!is(ah, ATTR))
        return err[ATTR];
    if (ah->ref->type != 4)
        return PARAM;
    ah->ival = val;
    return OK;
}
int kvaDbDeleteEnumValue(Obj *sh, Obj *eh)
{
    return del(sh, SIG, eh, ENUMVAL);
}
