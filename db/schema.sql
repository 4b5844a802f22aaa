-- Tables and procedure of the faculty's SIAE database that FormAlumnoInscrito, its calculations and
-- its report layout use (T-SQL; batches separated by GO).

CREATE TABLE dbo.ConstanciasSIAE (
	id_constancia int NOT NULL PRIMARY KEY,
	descripcion nvarchar(100) NOT NULL
);

CREATE TABLE dbo.Facultad (
	id_dependencia varchar(3) NOT NULL PRIMARY KEY,
	nombre nvarchar(150) NOT NULL,
	clave_facultad varchar(20) NOT NULL,
	lema_facultad nvarchar(150) NULL
);

CREATE TABLE dbo.CiclosEscolares (
	clave_ciclo_escolar varchar(9) NOT NULL,
	periodo varchar(2) NOT NULL,
	lema_semestre nvarchar(150) NULL,
	inicio_cursos datetime NOT NULL,
	fin_cursos datetime NOT NULL,
	inicio_periodo_vacacional datetime NULL,
	fin_periodo_vacacional datetime NULL,
	inicio_periodo_vacacional_fin_cursos datetime NULL,
	fin_periodo_vacacional_fin_cursos datetime NULL,
	PRIMARY KEY (clave_ciclo_escolar, periodo)
);

CREATE TABLE dbo.Estatus (
	clave_estatus int NOT NULL PRIMARY KEY,
	nombre nvarchar(50) NOT NULL
);

CREATE TABLE dbo.Alumnos (
	clave_unica int NOT NULL PRIMARY KEY,
	sexo char(1) NOT NULL
);

CREATE TABLE dbo.Carreras (
	clave_carrera varchar(3) NOT NULL PRIMARY KEY,
	nombre nvarchar(150) NOT NULL,
	clave_grado char(1) NOT NULL
);

CREATE TABLE dbo.PlanesEstudios (
	clave_carrera varchar(3) NOT NULL,
	clave_plan_estudios int NOT NULL,
	minima_aprobatoria decimal(3,1) NOT NULL,
	orden_niveles varchar(10) NOT NULL,
	CreditosObligatorios int NOT NULL,
	CreditosOptativosCursar int NOT NULL,
	TotalCreditos int NOT NULL,
	id_modalidad_planestudios int NOT NULL,
	Area_Especializacion int NOT NULL,
	PRIMARY KEY (clave_carrera, clave_plan_estudios)
);

CREATE TABLE dbo.Materias (
	clave_materia int NOT NULL PRIMARY KEY,
	nombre nvarchar(150) NOT NULL,
	Nombre_Materia_Constancias nvarchar(150) NOT NULL,
	clave_habitat varchar(10) NOT NULL,
	numero_examenes int NOT NULL,
	nivel int NOT NULL
);

CREATE TABLE dbo.MateriasxPlanEstudio (
	clave_carrera varchar(3) NOT NULL,
	clave_plan_estudios int NOT NULL,
	clave_materia int NOT NULL,
	Clave_Area_Especializacion int NOT NULL,
	clave_tipo char(1) NOT NULL,
	nivel int NOT NULL,
	creditos int NOT NULL,
	PRIMARY KEY (clave_carrera, clave_plan_estudios, clave_materia, Clave_Area_Especializacion)
);

CREATE TABLE dbo.AlumnosCarreras (
	clave_unica int NOT NULL,
	clave_carrera varchar(3) NOT NULL,
	clave_plan_estudios int NOT NULL,
	generacion int NOT NULL,
	Clave_area_especializacion int NOT NULL,
	clave_estatus int NOT NULL,
	clave_grado char(1) NOT NULL,
	activo bit NOT NULL,
	PRIMARY KEY (clave_unica, clave_carrera, clave_plan_estudios, generacion)
);

CREATE TABLE dbo.AlumnosDatosFacultad (
	clave_unica int NOT NULL,
	clave_carrera varchar(3) NOT NULL,
	clave_plan_estudios int NOT NULL,
	generacion int NOT NULL,
	semestre_actual int NOT NULL,
	materias_aprobadas int NOT NULL,
	materias_aprobadas_obligatorias int NOT NULL,
	creditos_aprobados int NOT NULL,
	creditos_optativos_pasados int NOT NULL,
	promedio decimal(4,2) NOT NULL,
	promedio_certificado decimal(4,2) NOT NULL,
	promedio_ponderado decimal(4,2) NOT NULL,
	PRIMARY KEY (clave_unica, clave_carrera, clave_plan_estudios, generacion)
);

CREATE TABLE dbo.Kardex (
	clave_unica int NOT NULL,
	cve_carrera varchar(3) NOT NULL,
	cve_plan_estudios int NOT NULL,
	generacion int NOT NULL,
	clave_ciclo_escolar varchar(9) NOT NULL,
	periodo varchar(2) NOT NULL,
	clave_materia int NOT NULL,
	calificacion decimal(4,2) NOT NULL,
	estado_materia char(1) NOT NULL
);

CREATE TABLE dbo.AlumnosInscripciones (
	clave_unica int NOT NULL,
	cve_carrera varchar(3) NOT NULL,
	cve_plan_estudios int NOT NULL,
	generacion int NOT NULL,
	clave_ciclo_escolar varchar(9) NOT NULL,
	periodo varchar(2) NOT NULL,
	clave_materia int NOT NULL,
	clave_grupo int NOT NULL,
	id_edo_inscripcion int NOT NULL
);

CREATE TABLE dbo.ProfesoresMateriasHorario (
	clave_ciclo_escolar varchar(9) NOT NULL,
	periodo varchar(2) NOT NULL,
	clave_materia int NOT NULL,
	clave_grupo int NOT NULL,
	clave_materia_estatus int NOT NULL,
	dias varchar(6) NOT NULL,
	hora_inicio varchar(5) NOT NULL,
	hora_final varchar(5) NOT NULL,
	clave_salon varchar(10) NOT NULL
);

CREATE TABLE dbo.Profesores (
	rpe_profesor int NOT NULL PRIMARY KEY,
	nombre nvarchar(50) NOT NULL,
	apellido_paterno nvarchar(50) NOT NULL,
	apellido_materno nvarchar(50) NOT NULL,
	abreviatura nvarchar(10) NULL,
	sexo char(1) NOT NULL
);

CREATE TABLE dbo.AutoridadesCargos (
	id_autoridad_cargo int NOT NULL PRIMARY KEY,
	nombre_autoridad_cargo nvarchar(100) NOT NULL
);

CREATE TABLE dbo.AutoridadesXCargos (
	id_autoridad_cargo int NOT NULL,
	rpe_profesor int NOT NULL,
	fecha_inicio datetime NOT NULL,
	fecha_termino datetime NOT NULL
);

CREATE TABLE dbo.FirmasXCostancia (
	id_constancia int NOT NULL,
	numero_aparicion int NOT NULL,
	posgrado bit NULL,
	id_autoridad_cargo int NOT NULL
);

CREATE TABLE dbo.ConstanciasEmitidasPorAlumno (
	id_constancia_emitida int NOT NULL,
	clave_ciclo_escolar varchar(9) NOT NULL,
	periodo varchar(2) NOT NULL,
	clave_unica int NOT NULL,
	id_tipo_constancia int NOT NULL,
	detalle nvarchar(500) NOT NULL,
	fecha datetime NOT NULL,
	numero_recibo nvarchar(20) NOT NULL,
	PRIMARY KEY (clave_ciclo_escolar, periodo, id_constancia_emitida)
);
GO

-- Refuses a certificate whose kardex is inconsistent: @Motivo 1 when the student has no kardex row for
-- the career, plan and generation, 2 when a subject is approved more than once, else 0.
CREATE PROCEDURE dbo.SIAE_Kardex_PuedeImprimirse
	@ClaveUnica decimal(7,0),
	@CveCarrera char(3),
	@CvePlanEstudios decimal(4,0),
	@Generacion decimal(4,0),
	@ActivoAlumno decimal(1,0),
	@Bloquear bit OUTPUT,
	@Motivo tinyint OUTPUT
AS
BEGIN
	SET NOCOUNT ON;

	SELECT
		@Motivo = v.motivo,
		@Bloquear = CASE WHEN v.motivo <> 0 THEN 1 ELSE 0 END
	FROM (
		SELECT CASE
			WHEN NOT EXISTS (SELECT 1 FROM dbo.Kardex k
				WHERE k.clave_unica = @ClaveUnica AND k.cve_carrera = @CveCarrera AND k.cve_plan_estudios = @CvePlanEstudios AND k.generacion = @Generacion) THEN 1
			WHEN EXISTS (SELECT k.clave_materia FROM dbo.Kardex k
				WHERE k.clave_unica = @ClaveUnica AND k.cve_carrera = @CveCarrera AND k.cve_plan_estudios = @CvePlanEstudios AND k.generacion = @Generacion AND k.estado_materia = 'A'
				GROUP BY k.clave_materia HAVING COUNT(*) > 1) THEN 2
			ELSE 0 END AS motivo
	) AS v;
END
GO
