/* Stand-in for midas.dll, the in-memory dataset engine that Elrevia.Vcl.DSIntf reaches through DllGetClassObject
   and DllRegisterServer. The engine itself is the C# class library MidasEngine.dll beside this file (Engine/); this
   shim finds it through Mono's embedding API in the running process (loaded into the caller's application domain, so
   it shares the library's interface types) and returns the IClassFactory pointer that
   MidasEngine.Factory.GetClassObject gives for the class ID. DSIntf.Unit._DllGetClassObject is a DllImport whose
   PreserveSig=false Mono ignores, so DllGetClassObject returns the factory pointer itself (null on failure). */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>

typedef void *(*fn_domain)(void);
typedef void *(*fn_thread_attach)(void *);
typedef void *(*fn_assembly_open)(void *, const char *);
typedef void *(*fn_get_image)(void *);
typedef void *(*fn_class_from_name)(void *, const char *, const char *);
typedef void *(*fn_method_from_name)(void *, const char *, int);
typedef void *(*fn_runtime_invoke)(void *, void *, void **, void **);
typedef void *(*fn_unbox)(void *);

static void *get_method(void) {
	static void *method, *method_domain;
	Dl_info info;
	char path[4096];
	char *slash;
	void *domain, *assembly, *klass;
	fn_domain current_domain = (fn_domain)dlsym(RTLD_DEFAULT, "mono_domain_get");
	fn_domain root_domain = (fn_domain)dlsym(RTLD_DEFAULT, "mono_get_root_domain");
	fn_thread_attach thread_attach = (fn_thread_attach)dlsym(RTLD_DEFAULT, "mono_thread_attach");
	fn_assembly_open assembly_open = (fn_assembly_open)dlsym(RTLD_DEFAULT, "mono_domain_assembly_open");
	fn_get_image get_image = (fn_get_image)dlsym(RTLD_DEFAULT, "mono_assembly_get_image");
	fn_class_from_name class_from_name = (fn_class_from_name)dlsym(RTLD_DEFAULT, "mono_class_from_name");
	fn_method_from_name method_from_name = (fn_method_from_name)dlsym(RTLD_DEFAULT, "mono_class_get_method_from_name");
	if (!current_domain || !root_domain || !thread_attach || !assembly_open || !get_image || !class_from_name || !method_from_name) return NULL;
	/* the engine lies in the folder of this library */
	if (!dladdr((void *)get_method, &info) || !info.dli_fname) return NULL;
	snprintf(path, sizeof path - 32, "%s", info.dli_fname);
	slash = strrchr(path, '/');
	if (slash) slash[1] = 0; else path[0] = 0;
	strcat(path, "MidasEngine.dll");
	domain = current_domain();
	if (!domain) { domain = root_domain(); if (!domain) return NULL; thread_attach(domain); }
	if (method && method_domain == domain) return method;
	assembly = assembly_open(domain, path);
	if (!assembly) return NULL;
	klass = class_from_name(get_image(assembly), "MidasEngine", "Factory");
	if (!klass) return NULL;
	method = method_from_name(klass, "GetClassObject", 1);
	method_domain = domain;
	return method;
}

void *DllGetClassObject(const void *rclsid, const void *riid) {
	fn_runtime_invoke runtime_invoke = (fn_runtime_invoke)dlsym(RTLD_DEFAULT, "mono_runtime_invoke");
	fn_unbox unbox = (fn_unbox)dlsym(RTLD_DEFAULT, "mono_object_unbox");
	void *method = get_method(), *exc = NULL, *result, *args[1];
	intptr_t clsid = (intptr_t)rclsid;
	(void)riid;   /* the factory is always IClassFactory */
	if (!method || !runtime_invoke || !unbox || !rclsid) return NULL;
	args[0] = &clsid;
	result = runtime_invoke(method, NULL, args, &exc);
	if (exc || !result) return NULL;
	return *(void **)unbox(result);
}

int32_t DllRegisterServer(void) { return 0; }
int32_t DllUnregisterServer(void) { return 0; }
