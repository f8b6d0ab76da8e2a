/*
 * Stand-in for a COM server under Mono, which has none: a plain stub. comserver_create makes a
 * dispatch object for the type name that it is given; its GetTypeInfo hands out a type-info object
 * whose GetDocumentation answers that name. Slots that nothing calls stay empty.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define S_OK 0
#define E_NOINTERFACE ((int32_t)0x80004002)
#define E_POINTER ((int32_t)0x80004003)

typedef struct ComObject {
	void **vtable;
	int32_t refs;
	uint16_t *name;
	uint32_t name_bytes;
} ComObject;

/* {00000000-0000-0000-C000-000000000046}, IDispatch {00020400-...}, ITypeInfo {00020401-...} */
static const uint8_t guid_tail[8] = { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 };

static int is_iid(const uint8_t *iid, uint32_t data1)
{
	uint32_t first;
	memcpy(&first, iid, 4);
	return first == data1 && iid[4] == 0 && iid[5] == 0 && iid[6] == 0 && iid[7] == 0 && memcmp(iid + 8, guid_tail, 8) == 0;
}

static uint16_t *alloc_bstr(const ComObject *self)
{
	uint8_t *block = malloc(4 + self->name_bytes + 2);
	memcpy(block, &self->name_bytes, 4);
	memcpy(block + 4, self->name, self->name_bytes);
	memset(block + 4 + self->name_bytes, 0, 2);
	return (uint16_t *)(block + 4);
}

static ComObject *new_object(void **vtable, const uint16_t *name, uint32_t name_bytes)
{
	ComObject *self = calloc(1, sizeof(ComObject));
	self->vtable = vtable;
	self->refs = 1;
	self->name = malloc(name_bytes);
	memcpy(self->name, name, name_bytes);
	self->name_bytes = name_bytes;
	return self;
}

static uint32_t add_ref(ComObject *self)
{
	return ++self->refs;
}

static uint32_t release(ComObject *self)
{
	uint32_t refs = --self->refs;
	if (refs == 0) {
		free(self->name);
		free(self);
	}
	return refs;
}

static int32_t query_interface(ComObject *self, const uint8_t *iid, void **out, uint32_t own_iid)
{
	if (!out)
		return E_POINTER;
	if (is_iid(iid, 0) || is_iid(iid, own_iid)) {
		add_ref(self);
		*out = self;
		return S_OK;
	}
	*out = 0;
	return E_NOINTERFACE;
}

static int32_t typeinfo_query_interface(ComObject *self, const uint8_t *iid, void **out)
{
	return query_interface(self, iid, out, 0x00020401);
}

static int32_t get_documentation(ComObject *self, int32_t memid, uint16_t **name, uint16_t **doc, uint32_t *help_context, uint16_t **help_file)
{
	if (name)
		*name = alloc_bstr(self);
	if (doc)
		*doc = 0;
	if (help_context)
		*help_context = 0;
	if (help_file)
		*help_file = 0;
	return S_OK;
}

/* ITypeInfo: IUnknown, then GetTypeAttr ... Invoke (slots 3 to 11), GetDocumentation (slot 12) */
static void *typeinfo_vtable[13] = {
	typeinfo_query_interface, add_ref, release,
	0, 0, 0, 0, 0, 0, 0, 0, 0,
	get_documentation,
};

static int32_t dispatch_query_interface(ComObject *self, const uint8_t *iid, void **out)
{
	return query_interface(self, iid, out, 0x00020400);
}

static int32_t get_type_info_count(ComObject *self, uint32_t *count)
{
	*count = 1;
	return S_OK;
}

static int32_t get_type_info(ComObject *self, uint32_t index, uint32_t lcid, void **typeinfo)
{
	*typeinfo = new_object(typeinfo_vtable, self->name, self->name_bytes);
	return S_OK;
}

/* IDispatch: IUnknown, GetTypeInfoCount, GetTypeInfo, GetIDsOfNames, Invoke */
static void *dispatch_vtable[7] = {
	dispatch_query_interface, add_ref, release,
	get_type_info_count, get_type_info, 0, 0,
};

void *comserver_create(const uint16_t *name)
{
	uint32_t length = 0;
	while (name[length])
		length++;
	return new_object(dispatch_vtable, name, length * 2);
}
