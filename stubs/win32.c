/*
 * Stand-in for Windows' user32.dll and shell32.dll under Mono, which has neither: a plain stub,
 * not Windows. Built as libuser32.dll.so and libshell32.dll.so, which Mono takes for
 * [DllImport("user32.dll")] and [DllImport("shell32.dll")]. Each function that the library imports
 * is handed to a static method of the same name in Seal.Stubs.dll (Win32.cs), through the
 * embedding API that the mono executable exports.
 */
#include <stdint.h>

extern void *mono_assembly_load_with_partial_name(const char *name, int *status);
extern void *mono_assembly_get_image(void *assembly);
extern void *mono_class_from_name(void *image, const char *name_space, const char *name);
extern void *mono_class_get_method_from_name(void *klass, const char *name, int param_count);
extern void *mono_runtime_invoke(void *method, void *obj, void **params, void **exc);
extern void *mono_object_unbox(void *obj);

static void *invoke(const char *name, int param_count, void **params)
{
	static void *klass;
	if (!klass) {
		int status = 0;
		void *assembly = mono_assembly_load_with_partial_name("Seal.Stubs", &status);
		klass = assembly ? mono_class_from_name(mono_assembly_get_image(assembly), "Seal.Stubs", "Win32") : 0;
	}
	void *method = klass ? mono_class_get_method_from_name(klass, name, param_count) : 0;
	void *result = method ? mono_runtime_invoke(method, 0, params, 0) : 0;
	return result ? mono_object_unbox(result) : 0;
}

int PostMessageW(intptr_t hwnd, int msg, intptr_t wparam, intptr_t lparam)
{
	void *params[] = { &hwnd, &msg, &wparam, &lparam };
	int *ret = invoke("PostMessageW", 4, params);
	return ret ? *ret : 0;
}

int EnumChildWindows(intptr_t hwnd, intptr_t callback, intptr_t lparam)
{
	void *params[] = { &hwnd, &callback, &lparam };
	int8_t *ret = invoke("EnumChildWindows", 3, params);
	return ret ? *ret : 0;
}

intptr_t GetWindowLongPtrW(intptr_t hwnd, int index)
{
	void *params[] = { &hwnd, &index };
	intptr_t *ret = invoke("GetWindowLongPtrW", 2, params);
	return ret ? *ret : 0;
}

int ShellExecuteExW(void *info)
{
	intptr_t ptr = (intptr_t)info;
	void *params[] = { &ptr };
	int8_t *ret = invoke("ShellExecuteExW", 1, params);
	return ret ? *ret : 0;
}
